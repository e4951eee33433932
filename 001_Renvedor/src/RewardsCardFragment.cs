/*
 * Fragment that shows the rewards card for one VKR account. The account ID comes from the
 * constructor or saved state, and otherwise from App.Current.VkrAccountID or the first stored
 * account. It is then matched against the stored accounts to load _oAccount. OnCreateView inflates
 * either the card layout, with a swipeable image gallery and navigation buttons, or a no-data
 * layout when no account matched. OnDestroy walks the saved root view to detach drawable callbacks
 * and remove child views.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Rewards;
using Renvedor.Mobile.Models;


namespace Renvedor.AndroidApp
{
    public class RewardsCardFragment : FragmentBase
    {
        /// <summary>
        /// Null means no account has been chosen yet; InitializeData fills it from the fallbacks.
        /// </summary>
        private int? _iRewardsID;

        /// <summary>
        /// Stays null when preferences are unavailable or no stored account has the ID, and that
        /// selects the no-data layout.
        /// </summary>
        private VkrAccount _oAccount;

        #region Fragment Overrides

        /// <summary>
        /// Kept so OnDestroy can walk the inflated tree after the view is gone from the screen.
        /// </summary>
        private View _vView;

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (_vView != null)
            {
                UnbindDrawables(_vView);
                System.GC.Collect();
            }

            _vView = null;
        }

        /// <summary>
        /// Depth-first walk: clears each background's callback so the drawable no longer references
        /// its view, and empties each group after visiting its children. AdapterView is skipped
        /// because Android's AdapterView does not support RemoveAllViews.
        /// </summary>
        private void UnbindDrawables(View vView)
        {
            if (vView.Background != null)
                vView.Background.SetCallback(null);

            if (vView is ViewGroup)
            {
                for (int i = 0; i < ((ViewGroup)vView).ChildCount; i++)
                    UnbindDrawables(((ViewGroup)vView).GetChildAt(i));

                try
                {
                    if (!(vView is AdapterView))
                        ((ViewGroup)vView).RemoveAllViews();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Parameterless constructor used when Android recreates the fragment; the ID then comes
        /// from saved state.
        /// </summary>
        public RewardsCardFragment()
        { }

        public RewardsCardFragment(int iRewardsID)
            : base()
        {
            _iRewardsID = iRewardsID;
        }

        /// <summary>
        /// Fallbacks apply in order: an existing ID, then App.Current.VkrAccountID, then the first
        /// stored account. For example, with no ID and stored accounts with IDs 7 and 9,
        /// _iRewardsID becomes 7 and _oAccount becomes account 7; an ID of 5 would find no match
        /// and leave _oAccount null.
        /// </summary>
        private void InitializeData()
        {
            ContentProfile pProfile = new ContentProfileFactory().Construct();
            // Pushing the refreshed profile to preferences comes before reading accounts, so newly
            // added accounts are seen.
            App.Current.Preferences.UpdateContentProfile(pProfile);
            if (!_iRewardsID.HasValue)
            {
                if (App.Current.VkrAccountID.HasValue)
                {
                    _iRewardsID = App.Current.VkrAccountID.Value;
                }
            }

            if (!_iRewardsID.HasValue)
            {
                if (pProfile.IsPreferencesAvailable)
                {
                    List<VkrAccount> lVKRAccounts = App.Current.Preferences.GetVkrAccounts();
                    if (lVKRAccounts != null && lVKRAccounts.Count > 0)
                        _iRewardsID = lVKRAccounts[0].ID;
                }
            }

            if ((_iRewardsID.HasValue) && pProfile.IsPreferencesAvailable)
            {
                List<VkrAccount> lVKRAccounts = App.Current.Preferences.GetVkrAccounts();
                if (lVKRAccounts != null && lVKRAccounts.Count > 0)
                    _oAccount = lVKRAccounts.Find(a => a.ID == _iRewardsID.Value);
            }
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // The ID is saved only when it has a value; on restore, GetInt returns 0 for the
            // missing key.
            if (_iRewardsID.HasValue)
            {
                bOutState.PutInt("RewardsID", _iRewardsID.Value);
            }

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                // This overwrites any constructor value with the saved ID, or 0 if none was saved,
                // and reloads _oAccount. Click handlers read _iRewardsID when tapped, so they use
                // the restored value.
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");

                InitializeData();
            }
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                // Here a constructor-supplied ID takes priority over the saved one.
                if (!_iRewardsID.HasValue)
                {
                    _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
                }
            }

            InitializeData();
        }

        public override void OnResume()
        {
            base.OnResume();
            this.Activity.SetTitle(Resource.String.Menu_Rewards);
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            _vView = null;

            // Dual pane is inferred from the host activity's right column being present and
            // visible.
            View vDetailsView = this.Activity.FindViewById(Resource.Id.fRightCol);
            if (vDetailsView != null && vDetailsView.Visibility == ViewStates.Visible)
                this.IsDualPane = true;
            else
                this.IsDualPane = false;

            this.AnalyticsScreenName = "VKR Card View Screen";

            if (_oAccount != null)
            {
                _vView = liInflater.Inflate(Resource.Layout.RewardsCardLayout, vgContainer, false);

                Gallery gVkrPager = _vView.FindViewById<Gallery>(Resource.Id.gVkrPager);
                if (gVkrPager != null)
                {
                    gVkrPager.Visibility = ViewStates.Visible;
                    gVkrPager.Adapter = new RewardsCardImageAdapter(this.Activity.ApplicationContext, _oAccount.MembershipLevel, _oAccount.CardNumber, _oAccount.PrimaryInformation.FirstName, _oAccount.PrimaryInformation.LastName, _oAccount.ExpirationDate, _oAccount.DateStored);
                }

                Button btnEnterAccount = _vView.FindViewById<Button>(Resource.Id.btnEnterAccount);
                if (btnEnterAccount != null)
                {
                    // In dual pane the account-entry button is hidden rather than given a handler.
                    if (this.IsDualPane)
                    {
                        btnEnterAccount.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnEnterAccount.Visibility = ViewStates.Visible;

                        btnEnterAccount.Click += delegate
                        {
                            this.LoadFragment(new RewardsAccountFragment());
                        };
                    }
                }

                Button btnRewardsCard = _vView.FindViewById<Button>(Resource.Id.btnRewardsCard);
                if (btnRewardsCard != null)
                {
                    btnRewardsCard.Click += delegate
                    {
                        // _iRewardsID always has a value here, because _oAccount is only assigned
                        // when it does.
                        this.LoadFragment(new RewardsSummaryFragment(_iRewardsID.Value));
                    };
                }

                Button btnHistory = _vView.FindViewById<Button>(Resource.Id.btnHistory);
                if (btnHistory != null)
                {
                    btnHistory.Click += delegate
                    {
                        this.LoadFragment(new RewardsHistoryFragment(_iRewardsID.Value));
                    };
                }

                Button btnReward = _vView.FindViewById<Button>(Resource.Id.btnReward);
                if (btnReward != null)
                {
                    btnReward.Click += delegate
                    {
                        // This button reopens this same card view; it is disabled and selected
                        // just below to mark it as the current tab.
                        this.LoadFragment(new RewardsCardFragment(_iRewardsID.Value));
                    };
                }

                if (btnReward != null)
                {
                    btnReward.Enabled = false;
                    btnReward.Selected = true;
                }

                // The hint toast appears every time the card view is built with an account.
                Toast.MakeText(this.Activity.ApplicationContext, "Swipe the image to display the back.", ToastLength.Short).Show();
            }
            else
            {
                // No matching account, so the no-data layout is returned with no buttons wired.
                _vView = liInflater.Inflate(Resource.Layout.RewardsNoDataLayout, vgContainer, false);
            }

            return _vView;
        }
    }
}
