/*
 * Lists the stored rewards accounts and lets the user add, delete, open and re-enter the password
 * for each one. OnCreate loads the accounts from preferences into the list adapter. When content
 * data is available, it also starts a background refresh that logs in again for accounts stored
 * more than 15 minutes earlier. A refresh can save new account data, process emergency alerts,
 * pre-build the card image, or open a password dialog when login fails. The add and delete
 * handlers both reload the list from preferences, hand it to the adapter, update the empty label
 * on the UI thread and notify MainActivity. The add dialog is kept in a static field so its
 * AccountAdded event can be rewired in OnResume and unwired in OnPause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Rewards;
using Renvedor.Mobile.Models;
using Renvedor.RewardServices;
using Button = Android.Widget.Button;

namespace Renvedor.AndroidApp
{
	/// <summary>
	/// Rows come from _lAccounts through the adapter, and the click handlers index that same list
	/// by row position, so the list and the adapter must hold the same accounts in the same order.
	/// </summary>
	public class RewardsAccountFragment : ListFragmentBase
	{
		/// <summary>
		/// Created in OnCreate and subscribed to AccountDeleted there; the add and delete handlers
		/// give it each freshly loaded list through UpdateAccounts.
		/// </summary>
		private RewardsAccountListAdapter _ralaRewardsAccountListAdapter;
		/// <summary>
		/// Replaced, not edited in place, after every add or delete; stays the empty list from the
		/// initializer if preferences are unavailable when the fragment is created.
		/// </summary>
		public List<VkrAccount> _lAccounts = new List<VkrAccount>();
		/// <summary>
		/// May be null if the layout has no view with the empty id; it is shown only when the
		/// account list is null or has no items.
		/// </summary>
		private TextView _tvEmpty;
		public View _vView;
		/// <summary>
		/// Static so an open add dialog outlives a fragment recreated on rotation; the new fragment
		/// attaches AccountAdded in OnResume, and the handler sets this back to null.
		/// </summary>
		public static RewardsAccountAddDialog _oDialog;
        private string _sNoResultsText = "No Accounts Found.";

        public RewardsAccountFragment()
        {
        }

		/// <summary>
		/// The content profile is pushed into preferences before anything is read, and accounts are
		/// loaded only if that profile reports preferences as available.
		/// </summary>
		private void InitializeData ()
		{
            ContentProfile cpfContentProfile = new ContentProfileFactory().Construct();
            App.Current.Preferences.UpdateContentProfile(cpfContentProfile);

            if (cpfContentProfile.IsPreferencesAvailable)
            {
                _lAccounts = App.Current.Preferences.GetVkrAccounts();
            }
		}

		public override void  OnCreate (Bundle bSavedInstanceState)
		{
			base.OnCreate (bSavedInstanceState);

			InitializeData ();

			// Needs the list that InitializeData filled, so the order of these two steps matters.
			_ralaRewardsAccountListAdapter = new RewardsAccountListAdapter (this, Activity, this._lAccounts);
			_ralaRewardsAccountListAdapter.AccountDeleted += _ralaRewardsAccountListAdapter_AccountDeleted;
			ListAdapter = _ralaRewardsAccountListAdapter;

			// update cards if any
			ContentProfile cpfContentProfile = new ContentProfileFactory().Construct();
			// The refresh runs on a new task so the network logins stay off the UI thread; that
			// task saves updated accounts but does not reload the list shown here.
			if (cpfContentProfile.IsDataAvailable) {
				new Task( () => 
				{
					this.UpdateVkrAccountData();
				}).Start();
			}
		}

		public override void OnResume ()
		{
			base.OnResume ();

            //update title on orientation change
            Activity.SetTitle(Resource.String.rewards_user_account_title);

			//wire up events for dialogs recreated on orientation change
			if (_oDialog != null) {
				_oDialog.AccountAdded += oDialog_AccountAdded;
			}
		}

		public override void OnPause ()
		{
			base.OnPause ();

			//unwire events for dialogs recreated on orientation change
			if (_oDialog != null) {
				_oDialog.AccountAdded -= oDialog_AccountAdded;
			}
		}

		/// <summary>
		/// Reads the stored accounts again and requires a connection before refreshing any of them.
		/// Campgrounds are loaded once before the loop and reused for alert processing. Each
		/// account's login has its own try block, so one failed login does not stop the rest.
		/// </summary>
		private void UpdateVkrAccountData ()
		{
            ContentProfile cpfContentProfile = new ContentProfileFactory().Construct();
            if (cpfContentProfile.IsPreferencesAvailable)
            {
                try
                {
                    DeviceProfile dvpDeviceProfile = new DeviceProfileFactory().Construct();

                    UserPreference upUserPreference = new UserPreference();

                    App.Current.Preferences.UpdateContentProfile(cpfContentProfile);
                    upUserPreference = App.Current.Preferences.GetUserPreferences();

                    var nblNotificationBLL = new NotificationBLL(new DeviceProfileFactory(), new ContentProfileFactory());

                    var cbCampgroundsBLL = new CampgroundsBLL(new ContentProfileFactory());
                    List<Campground> lCampgrounds = cbCampgroundsBLL.GetCampgrounds();

                    if (cpfContentProfile.IsPreferencesAvailable)
                    {
                        if (dvpDeviceProfile.HasConnection)
                        {
                            List<VkrAccount> lVkrAccounts = App.Current.Preferences.GetVkrAccounts();

                            if (lVkrAccounts != null)
                            {
                                foreach (VkrAccount vkaVkrAccount in lVkrAccounts)
                                {
                                    // Only accounts stored more than 15 minutes ago are refreshed:
                                    // one stored at 10:00 is refreshed by a run at 10:20 but
                                    // skipped by a run at 10:10.
                                    if (vkaVkrAccount.DateStored.AddMinutes(15) < DateTime.Now)
                                    {
                                        using (var rsaRewardsServices = new RewardServices.RewardServices())
                                        {
                                            //Try to login again to update data
                                            try
                                            {
                                                // Logs in with the device API key and device ID plus
                                                // the card number and password saved for this
                                                // account.
                                                VkrMemberResult vmrVkrMemberResult = rsaRewardsServices.VkrMemberLogin(dvpDeviceProfile.ApiKey, dvpDeviceProfile.DeviceID, vkaVkrAccount.CardNumber, vkaVkrAccount.Password);

                                                if (vmrVkrMemberResult != null)
                                                {
                                                    // An empty error message counts as success; any
                                                    // message instead opens the password dialog with
                                                    // USER_EDIT false and that message.
                                                    if (string.IsNullOrEmpty(vmrVkrMemberResult.ErrorMessage))
                                                    {
                                                        //unpack Vkr Account information in a structure that the app won't balk at
                                                        VkrAccount vkaNewVkrAccount = new VkrAccount();
                                                        // The new account is built from the member in the
                                                        // login result. Its ID and password are copied from
                                                        // the stored entry, and DateStored is set to now,
                                                        // which restarts the 15-minute window.
                                                        vkaNewVkrAccount = VkrAccountFactory.Construct(vmrVkrMemberResult.VkrMember);
                                                        vkaNewVkrAccount.DateStored = DateTime.Now;
                                                        vkaNewVkrAccount.ID = vkaVkrAccount.ID;
                                                        vkaNewVkrAccount.Password = vkaVkrAccount.Password;

                                                        App.Current.Preferences.UpdateVkrAccount(vkaNewVkrAccount);

                                                        #region Notifications
                                                        // Runs once for every account that refreshes
                                                        // successfully, so three stale accounts mean three
                                                        // passes over the same campground list.
                                                        nblNotificationBLL.ProcessEmergencyAlerts(new NotificationUpdaterFactory(Activity.ApplicationContext, null), lCampgrounds);
                                                        #endregion

                                                        // The card image is rebuilt only when membership
                                                        // level, expiration date, first name or last name
                                                        // differ from the stored values.
                                                        if (vkaVkrAccount.MembershipLevel != vkaNewVkrAccount.MembershipLevel ||
                                                            vkaVkrAccount.ExpirationDate != vkaNewVkrAccount.ExpirationDate ||
                                                            vkaVkrAccount.PrimaryInformation.FirstName != vkaNewVkrAccount.PrimaryInformation.FirstName ||
                                                            vkaVkrAccount.PrimaryInformation.LastName != vkaNewVkrAccount.PrimaryInformation.LastName)
                                                        {
                                                            //create the new card if needed (or cached if not) so there is no wait time when clicked on next
                                                            var rchCardHelper = new RewardsCardHelper(Activity.ApplicationContext, vkaNewVkrAccount.MembershipLevel,
                                                                vkaNewVkrAccount.PrimaryInformation.FirstName, vkaNewVkrAccount.PrimaryInformation.LastName,
                                                                vkaNewVkrAccount.CardNumber, vkaNewVkrAccount.DateStored);
                                                            // The front image resource is chosen from the new
                                                            // membership level.
                                                            rchCardHelper.GenerateCardFrontIfNeededAndCache(RewardsCardHelper.GetFrontImageResource(vkaNewVkrAccount.MembershipLevel));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        LoadPasswordUpdateDialog(vkaVkrAccount.CardNumber, vkaVkrAccount.ID, false, vmrVkrMemberResult.ErrorMessage);
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                             
                                            }
                                        }
                                    }
                                }
                            }
                       }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Deletes the cached card image and the stored account, and clears the current account if
        /// it was the deleted one. It then reloads the list, refreshes the UI and tells
        /// MainActivity to update its navigation.
        /// </summary>
        private void _ralaRewardsAccountListAdapter_AccountDeleted(object sender, RewardsAccountDeletedEventArgs e)
        {
            ContentProfile cpfContentProfile = new ContentProfileFactory().Construct();
            App.Current.Preferences.UpdateContentProfile(cpfContentProfile);

            if (cpfContentProfile.IsPreferencesAvailable)
            {
                //delete cached card
                try
                {
                    // The cached card is named after the account ID in the Personal folder, so
                    // account 42 maps to 42.jpg. A failure here is ignored, so the record is still
                    // deleted.
                    var sFileName = Path.Combine((System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)), e.ID + ".jpg");
                    if (System.IO.File.Exists(sFileName))
                    {
                        System.IO.File.Delete(sFileName);
                    }
                }
                catch (Exception)
                {
                    //problem deleting file, let it go 
                }

                App.Current.Preferences.DeleteVkrAccount(e.ID);

                //clears the current account if it was deleted
                if (App.Current.VkrAccountID.HasValue)
                {
                    if (App.Current.VkrAccountID.Value == (e.ID))
                    {
                        App.Current.VkrAccountID = null;
                    }
                }

                // Reloads from storage instead of removing the row locally, so the list shows
                // exactly what was persisted.
                _lAccounts = App.Current.Preferences.GetVkrAccounts();
                _ralaRewardsAccountListAdapter.UpdateAccounts(_lAccounts);
                if (this.Activity != null)
                {
                    if (this.Activity != null)
                    {
                        // The adapter notification and the empty-label changes are posted to the
                        // UI thread.
                        Activity.RunOnUiThread(() =>
                        {
                            _ralaRewardsAccountListAdapter.NotifyDataSetChanged();
                            if (_tvEmpty != null)
                            {
                                if (_lAccounts != null && _lAccounts.Count > 0)
                                {
                                    _tvEmpty.Visibility = ViewStates.Gone;
                                }
                                else
                                {
                                    _tvEmpty.Visibility = ViewStates.Visible;
                                    _tvEmpty.Text = GetString(Resource.String.rewards_user_account_no_user);
                                }
                            }
                        });
                    }
                }
                // With the `as` cast, nothing happens if the host activity is not a MainActivity;
                // OnVkrAccountDeleted is called only on deletion, not on add.
                var parent = Activity as MainActivity;
                if (parent != null)
                {
                    parent.OnUpdateMenuNavigation();
                    parent.OnVkrAccountDeleted();
                }
            }

        }

        /// <summary>
        /// Inflates the layout and sets the analytics name and the dual-pane flag. It also sets the
        /// empty label from the list loaded in OnCreate and wires the add button.
        /// </summary>
        public override View OnCreateView (LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			_vView = iInflater.Inflate (Resource.Layout.VkrAccountFragment, vgContainer, false);

            AnalyticsScreenName = "VKR Accounts Screen";

			// Dual pane only when the activity contains a settingsdetails view and that view is
			// visible.
			this.IsDualPane = (this.Activity.FindViewById<View> (Resource.Id.settingsdetails) != null) && (this.Activity.FindViewById<View> (Resource.Id.settingsdetails).Visibility == ViewStates.Visible);

			_tvEmpty = this._vView.FindViewById<TextView> (Resource.Id.empty);

			if (_tvEmpty != null)
			{
				if (_lAccounts != null && _lAccounts.Count > 0)
				{
					if (this.Activity != null)
					{
						this.Activity.RunOnUiThread (() =>
						{
							_tvEmpty.Visibility = ViewStates.Gone;
						});
					}
				}
				else if (this.Activity != null)
				{
					this.Activity.RunOnUiThread (() =>
					{
						_tvEmpty.Visibility = ViewStates.Visible;
						_tvEmpty.Text = GetString (Resource.String.rewards_user_account_no_user);
					});
				}
			}

			Button bttnAddAccount = this._vView.FindViewById<Button> (Resource.Id.rewards_account_add_account_button);
			// Each click creates a new add dialog, stores it in the static field and subscribes
			// the handler before showing it.
			bttnAddAccount.Click += delegate {
				FragmentTransaction fTransaction = this.FragmentManager.BeginTransaction ();
				_oDialog = new RewardsAccountAddDialog ();
				Bundle bArgs = new Bundle ();
				_oDialog.Arguments = bArgs;
				_oDialog.AccountAdded += oDialog_AccountAdded;
				_oDialog.Show (fTransaction, "RewardsAccountAddDialog");
			};

			return _vView;
		}

		/// <summary>
		/// Reloads the accounts and updates the UI the same way the delete handler does. _oDialog
		/// is cleared even when preferences are unavailable, so OnResume does not rewire a finished
		/// dialog.
		/// </summary>
		private void oDialog_AccountAdded (object sender, EventArgs e)
		{
            ContentProfile cpfContentProfile = new ContentProfileFactory().Construct();
            App.Current.Preferences.UpdateContentProfile(cpfContentProfile);

            if (cpfContentProfile.IsPreferencesAvailable)
            {
                _lAccounts = App.Current.Preferences.GetVkrAccounts();
                _ralaRewardsAccountListAdapter.UpdateAccounts(_lAccounts);

                if (this.Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        _ralaRewardsAccountListAdapter.NotifyDataSetChanged();

                        if (_tvEmpty != null)
                        {
                            if (_lAccounts != null && _lAccounts.Count > 0)
                            {
                                _tvEmpty.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                _tvEmpty.Visibility = ViewStates.Visible;
                                _tvEmpty.Text = GetString(Resource.String.rewards_user_account_no_user);
                            }
                        }
                    });
                }

                MainActivity parent = (MainActivity)this.Activity;
                if (parent != null)
                {
                    parent.OnUpdateMenuNavigation();
                }
            }
            
            _oDialog = null;
		}

		public override void OnListItemClick (ListView lvListView, View vView, int iPosition, long lID)
		{
			// The row position indexes _lAccounts directly; the account becomes the app's current
			// account, and its summary is opened by ID.
			VkrAccount vaVkrAccount = this._lAccounts [iPosition];

			App.Current.VkrAccountID = vaVkrAccount.ID;

			Fragment fFragment = new RewardsSummaryFragment (vaVkrAccount.ID);
			this.LoadFragment (fFragment);
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);

			// A long press opens the password dialog as a user edit, with no login error.
			this.ListView.ItemLongClick += (sender, e) => {

				VkrAccount vaVkrAccount = this._lAccounts [e.Position];
				LoadPasswordUpdateDialog (vaVkrAccount.CardNumber, vaVkrAccount.ID, true, null);
			};
		}

		/// <summary>
		/// Packs the card number, account ID and USER_EDIT flag into the dialog arguments. The
		/// login error key is added only when a non-empty message is passed.
		/// </summary>
		private void LoadPasswordUpdateDialog(String sAccountNumber, int iAccountID, bool bIsUserEdit, String sLoginErrorMessage)
		{
			FragmentTransaction fTransaction = this.FragmentManager.BeginTransaction ();
			RewardsAccountPasswordUpdateDialog oDialog = new RewardsAccountPasswordUpdateDialog ();
			Bundle bArgs = new Bundle ();
			bArgs.PutString ("VKR_ACCOUNT", sAccountNumber);
            if (!string.IsNullOrEmpty(sLoginErrorMessage))
            {
                bArgs.PutString("VKR_ACCOUNT_LOGIN_ERROR", sLoginErrorMessage);
            }
			bArgs.PutInt ("VKR_ACCOUNT_ID", iAccountID);
			bArgs.PutBoolean ("USER_EDIT", bIsUserEdit);
			oDialog.Arguments = bArgs;
			oDialog.Show (fTransaction, "RewardsAccountPasswordUpdateDialog");
		}

		/// <summary>
		/// Opens the reservation fragment for the given URL through the same LoadFragment path used
		/// for the summary.
		/// </summary>
		public void OnReserveButtonClick(String sUrl)
		{
			CampReserveFragment fFragment = new CampReserveFragment (sUrl);
			this.LoadFragment (fFragment);
		}
	}
}
