/*
 * Shows one rewards account's reservations as a list split into upcoming and recent sections, with
 * buttons that switch to the other rewards screens. OnCreate settles the account ID and calls
 * InitializeData, which finds the account and builds a SeparatedListAdapter with one
 * RewardsHistoryListAdapter per non-empty reservation list; OnCreateView then picks its layout by
 * whether that account was found. Tapping a row opens a ReservationDetailDialog, whose
 * view-campground event opens CampDetailsFragment, and the reserve event opens CampReserveFragment
 * with the row's URL. The account, the campground list and the ID are kept in fields so that these
 * later handlers can reach them.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Rewards;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using Android.Util;

using Renvedor.Mobile.Helpers;
using Android.Content.PM;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// Renvedor rewards history fragment.
    /// </summary>
    public class RewardsHistoryFragment : Renvedor.Mobile.AL.ListFragmentBase
    {
        /// <summary>
        /// Selected account ID; stays null until the constructor, saved state or InitializeData
        /// sets it.
        /// </summary>
        private int? _iRewardsID;
        private VkrAccount _oAccount;
        private View _vView;

        /// <summary>
        /// Outer sectioned adapter given to the list, holding the two section adapters below.
        /// </summary>
        private SeparatedListAdapter _oAdapter;
        private RewardsHistoryListAdapter _rhlaUpcomingAdapter;
        private RewardsHistoryListAdapter _rhlaRecentAdapter;

        /// <summary>
        /// Campgrounds loaded in InitializeData, shared by both section adapters and searched by
        /// oDialog_OnViewCampground.
        /// </summary>
        private List<Campground> _lCampgrounds;

        /// <summary>
        /// Initializes a new instance of the RewardsHistoryFragment class.
        /// </summary>
        public RewardsHistoryFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RewardsHistoryFragment class.
        /// </summary>
        /// <param name="iRewardsID">Rewards ID.</param>
        public RewardsHistoryFragment(Int32 iRewardsID)
        {
            this._iRewardsID = iRewardsID;
        }


        /// <summary>
        /// Resolves the account ID in a fixed order: the value already set, then
        /// App.Current.VkrAccountID, then the first stored account. It then finds that account and
        /// fills _oAdapter. The adapter is created whenever stored accounts exist, so the list may
        /// get an empty adapter when no account matches the ID.
        /// </summary>
        private void InitializeData()
        {
            // Get content profile configuration
            ContentProfileFactory oContentProfileFactory = new ContentProfileFactory();
            ContentProfile oContentProfile = oContentProfileFactory.Construct();
            // The freshly built profile is pushed to Preferences before any account is read from
            // them.
            App.Current.Preferences.UpdateContentProfile(oContentProfile);

            if (_iRewardsID == null)
            {
                if (App.Current.VkrAccountID != null)
                    _iRewardsID = App.Current.VkrAccountID.Value;
            }

            // No selection??
            if (_iRewardsID == null && oContentProfile.IsPreferencesAvailable == true)
            {
                // Lets get the first account and show that
                List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();
                if (lAccounts != null && lAccounts.Count > 0)
                {
                    _iRewardsID = lAccounts[0].ID;
                }
            }

            if (_iRewardsID != null && oContentProfile.IsPreferencesAvailable == true)
            {
                List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();

                if (lAccounts != null && lAccounts.Count > 0)
                {
                    // Find returns null when no stored account has this ID, and the sections are
                    // then skipped.
                    _oAccount = lAccounts.Find(a => (a.ID == _iRewardsID));

                    // Get a list adapter for upcoming and past reservation information.
                    _oAdapter = new SeparatedListAdapter(Activity);

                    if (_oAccount != null)
                    {
                        // Campgrounds are loaded only once an account is found, so _lCampgrounds
                        // stays null when there is no account.
                        CampgroundsBLL oCampgroundsBLL = new CampgroundsBLL(new ContentProfileFactory().Construct());
                        _lCampgrounds = oCampgroundsBLL.GetCampgrounds();

                        if (_oAccount.UpcomingReservations != null && _oAccount.UpcomingReservations.Count > 0)
                        {
                            _rhlaUpcomingAdapter = new RewardsHistoryListAdapter(Activity, _oAccount.UpcomingReservations, _lCampgrounds);

                            // Each section gets its own selection handler because each handler
                            // searches only its own reservation list. Both sections share one
                            // reserve handler.
                            _rhlaUpcomingAdapter.OnHistorySelected += _rhlaUpcomingAdapter_OnHistorySelected;
                            _rhlaUpcomingAdapter.OnHistoryReserveSeletect += _oAdapter_OnHistoryReserveSeletect;

                            // A section is added only when its list has at least one item, so an
                            // account with neither kind yields an adapter with no sections.
                            _oAdapter.AddSection("Upcoming Reservations", _rhlaUpcomingAdapter);
                        }

                        if (_oAccount.RecentReservations != null && _oAccount.RecentReservations.Count > 0)
                        {
                            _rhlaRecentAdapter = new RewardsHistoryListAdapter(Activity, _oAccount.RecentReservations, _lCampgrounds);

                            _rhlaRecentAdapter.OnHistorySelected += _rhlaRecentAdapter_OnHistorySelected;
                            _rhlaRecentAdapter.OnHistoryReserveSeletect += _oAdapter_OnHistoryReserveSeletect;

                            _oAdapter.AddSection("Recent Reservations", _rhlaRecentAdapter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces this screen with the reservation page for the URL carried by the event.
        /// </summary>
        private void _oAdapter_OnHistoryReserveSeletect(object sender, RewardsHistoryReserveSelectedEventArgs e)
        {
            LoadFragment(new CampReserveFragment(e.ReserveUrl));
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // The ID is written only when set, so the "RewardsID" key is absent from the bundle
            // while no account is chosen.
            if (this._iRewardsID != null)
                bOutState.PutInt("RewardsID", (int)_iRewardsID);

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                // Reloads the account and rebuilds the adapters from the ID kept in the saved
                // state.
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
                InitializeData();
            }
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            // An ID passed to the constructor takes precedence over the saved one.
            if (bSavedInstanceState != null && _iRewardsID == null)
            {
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
            }

            // Must run before OnCreateView, which reads _oAccount to choose its layout.
            InitializeData();

            ListAdapter = _oAdapter;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.SetTitle(Resource.String.HistoryTitle);
        }

        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View oDualPaneView = (View)this.Activity.FindViewById(Resource.Id.DualPaneLayout);
            // Dual-pane mode is on only when the activity has a visible DualPaneLayout view; it
            // decides whether the back button is shown.
            this.IsDualPane = oDualPaneView != null && oDualPaneView.Visibility == ViewStates.Visible;

            this.AnalyticsScreenName = "VKR History Screen";

            // If the selected rewards account is valid.
            if (_oAccount != null)
            {
                _vView = liInflater.Inflate(Resource.Layout.fragment_rewards_history, vgContainer, false);
                InitializeBottomButtons();

                // The empty message looks only at recent reservations: an account with upcoming
                // reservations but no recent ones still shows it.
                TextView oEmptyTextView = _vView.FindViewById<TextView>(Resource.Id.Empty);
                if(oEmptyTextView != null)
                {
                    if (_oAccount.RecentReservations != null && _oAccount.RecentReservations.Count > 0)
                        oEmptyTextView.Visibility = ViewStates.Gone;
                    else
                        oEmptyTextView.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                // Used when no account could be resolved, so no bottom buttons are wired.
                _vView = liInflater.Inflate(Resource.Layout.EmptyTextView, vgContainer, false);
            }

            return _vView;
        }

        private void _rhlaUpcomingAdapter_OnHistorySelected(object sender, RewardsHistorySelectedEventArgs e)
        {
            // Matches the row's ExternalID against ExternalRef among the upcoming reservations;
            // with no match the tap does nothing.
            ReservationDetail oDetail = _oAccount.UpcomingReservations.Find(r => (r.ExternalRef == e.ExternalID));
            if(oDetail != null)
            {
                Android.Support.V4.App.FragmentTransaction fXact = base.FragmentManager.BeginTransaction();

                Renvedor.Mobile.AL.Rewards.ReservationDetailDialog oDialog = new Renvedor.Mobile.AL.Rewards.ReservationDetailDialog();
                Bundle oBundle = new Bundle();
                // The dialog gets the reservation as a serialized string under the
                // "ReservationDetail" key in its arguments.
                String sSerializeDetails = SerializationHelper.SerializeObject<ReservationDetail>(oDetail);
                oBundle.PutString("ReservationDetail", sSerializeDetails);

                oDialog.Arguments = oBundle;
                oDialog.OnViewCampground += oDialog_OnViewCampground;
                oDialog.Show(fXact, "ReservationDetailDialog");
            }
        }

        private void _rhlaRecentAdapter_OnHistorySelected(object sender, RewardsHistorySelectedEventArgs e)
        {
            // Same flow as the upcoming handler, but it searches the recent reservations.
            ReservationDetail oDetail = _oAccount.RecentReservations.Find(r => (r.ExternalRef == e.ExternalID));
            if (oDetail != null)
            {
                Android.Support.V4.App.FragmentTransaction fXact = base.FragmentManager.BeginTransaction();

                Renvedor.Mobile.AL.Rewards.ReservationDetailDialog oDialog = new Renvedor.Mobile.AL.Rewards.ReservationDetailDialog();
                Bundle oBundle = new Bundle();
                String sSerializeDetails = SerializationHelper.SerializeObject<ReservationDetail>(oDetail);
                oBundle.PutString("ReservationDetail", sSerializeDetails);

                oDialog.Arguments = oBundle;
                oDialog.OnViewCampground += oDialog_OnViewCampground;
                oDialog.Show(fXact, "ReservationDetailDialog");
            }
        }

        /// <summary>
        /// Handles the on view campground event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void oDialog_OnViewCampground(object sender, ViewCampgroundEventArgs e)
        {
            // CampgroundID is converted to an int so that it can be compared with the event's ID;
            // with no match nothing opens.
            Campground oCampground = _lCampgrounds.Find(c => (Convert.ToInt32(c.CampgroundID) == e.CampgroundID));
            if(oCampground != null)
            {
                Android.Support.V4.App.Fragment oFragment = new CampDetailsFragment(Convert.ToInt32(oCampground.CampgroundID));
                LoadFragment(oFragment);
            }
        }

        /// <summary>
        /// Initializes the bottom buttons.
        /// </summary>
        private void InitializeBottomButtons()
        {
            // In dual-pane mode the back-to-rewards button is hidden and gets no click handler.
            Button btnHomeFragment = _vView.FindViewById<Button>(Resource.Id.btnBackToRewards);
            if(btnHomeFragment != null)
            {
                if (this.IsDualPane == true)
                    btnHomeFragment.Visibility = ViewStates.Gone;
                else
                {
                    btnHomeFragment.Visibility = ViewStates.Visible;
                    btnHomeFragment.Click +=
                        (object oSender, EventArgs oEventArgs) =>
                        {
                            LoadFragment(new RewardsAccountFragment());
                        };
                }
            }

            Button btnSummary = _vView.FindViewById<Button>(Resource.Id.btnSummary);
            if(btnSummary != null)
            {
                btnSummary.Click +=

                    (object oSender, EventArgs oEventArgs) =>
                {
                    // This cast always has a value: the buttons are wired only when _oAccount was
                    // found, which needs a non-null _iRewardsID.
                    LoadFragment(new RewardsSummaryFragment((int)_iRewardsID));
                };
            }

            Button btnHistory = _vView.FindViewById<Button>(Resource.Id.btnHistory);
            if(btnHistory != null)
            {
                btnHistory.Click +=
                    (object oSender, EventArgs oEventArgs) =>
                {
                    LoadFragment(new RewardsHistoryFragment((int)_iRewardsID));
                };
            }

            Button btnCard = _vView.FindViewById<Button>(Resource.Id.btnViewCard);
            if(btnCard != null)
            {
                btnCard.Click +=
                    (object oSender, EventArgs oEventArgs) =>
                {
                    LoadFragment(new RewardsCardFragment((int)_iRewardsID));
                };
            }

            // Marks History as the current screen; disabling it stops a tap from reloading this
            // same fragment.
            if(btnHistory != null)
            {
                btnHistory.Enabled = false;
                btnHistory.Selected = true;
            }
        }
    }
}
