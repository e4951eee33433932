/*
 * Picks the rewards account to list and inflates either the list layout or an empty-message
 * layout. OnCreate takes the ID from the constructor or the saved state and calls InitializeData,
 * which stores the matching account in _oAccount when preferences are available. OnCreateView
 * fills in the first stored account's ID when none is set. It then chooses fragment_rewards_list
 * whenever an ID exists, whether or not a matching account was found. The ID is written to and
 * read back from the bundle under "RewardsID".
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using Android.Util;

using Renvedor.Mobile.Helpers;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// Renvedor rewards list fragment.
    /// </summary>
    public class RewardsListFragment : Renvedor.Mobile.AL.FragmentBase
    {
        /// <summary>
        /// Selected account ID; while null, OnCreateView picks the first stored account.
        /// </summary>
        private int? _iRewardsID;
        private VkrAccount _oAccount;
        /// <summary>
        /// Initializes a new instance of the RewardsListFragment class.
        /// </summary>
        public RewardsListFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RewardsListFragment class.
        /// </summary>
        /// <param name="iRewardsID">Rewards ID.</param>
        public RewardsListFragment(Int32 iRewardsID)
        {
            this._iRewardsID = iRewardsID;
        }

        /// <summary>
        /// Initializes the data.
        /// </summary>
        private void InitializeData()
        {
            // If the VKR ID is valid, get the rewards VKR account.
            if (_iRewardsID != null)
            {
                ContentProfileFactory oContentProfileFactory = new ContentProfileFactory();
                ContentProfile oContentProfile = oContentProfileFactory.Construct();
                App.Current.Preferences.UpdateContentProfile(oContentProfile);

                if (oContentProfile.IsPreferencesAvailable == true)
                {
                    List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();
                    if (lAccounts != null && lAccounts.Count > 0)
                    {
                        // Find leaves _oAccount null when no stored account has this ID.
                        _oAccount = lAccounts.Find(a => (a.ID == _iRewardsID));
                    }
                }
            }
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // The key is written only when an ID exists.
            if (this._iRewardsID != null)
                bOutState.PutInt("RewardsID", (int)_iRewardsID);

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                // Overwrites the ID from the saved state but does not run the lookup again.
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
            }
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            // A constructor-supplied ID takes precedence over the saved one.
            if (bSavedInstanceState != null && _iRewardsID == null)
            {
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
            }

            InitializeData();
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.SetTitle(Resource.String.AccountsTitle);
        }

        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vReturnLayout = null;
            this.AnalyticsScreenName = "Rewards Listing Screen";

            // If this keyvalue was not specified, pick the first value form the array.
            if (_iRewardsID == null)
            {
                ContentProfileFactory oContentProfileFactory = new ContentProfileFactory();
                ContentProfile oContentProfile = oContentProfileFactory.Construct();
                App.Current.Preferences.UpdateContentProfile(oContentProfile);

                if(oContentProfile.IsPreferencesAvailable == true)
                {
                    List<VkrAccount> oAccounts = App.Current.Preferences.GetVkrAccounts();
                    if(oAccounts != null && oAccounts.Count > 0)
                    {
                        _iRewardsID = oAccounts[0].ID;
                    }
                }
            }

            // The layout depends only on whether an ID exists, not on whether _oAccount was found.
            if (_iRewardsID != null)
            {
                vReturnLayout = liInflater.Inflate(Resource.Layout.fragment_rewards_list, vgContainer, false);
            }
            else
            {
                vReturnLayout = liInflater.Inflate(Resource.Layout.EmptyRewardsListTextView, vgContainer, false);
            }
            return vReturnLayout;
        }
    }
}
