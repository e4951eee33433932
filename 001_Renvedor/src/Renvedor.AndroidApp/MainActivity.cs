/*
 * Hosts the app's main screen: a navigation drawer plus one content frame, or two side by side
 * when the layout shows SecondaryFrame. The "LoadType" intent extra picks the first fragments
 * through LoadPrimaryFrame and LoadSecondaryFrame, and drawer taps later swap them by matching the
 * tapped item's title against string resources. OnCreate also sets up the review and feedback
 * prompt singletons and attaches a handler that sends the user's feedback over HTTP. It starts a
 * background task that preloads campgrounds and then refreshes the push notification token. While
 * the activity is resumed, it subscribes to the location and content update services under a lock
 * and a flag so that the progress indicator follows content updates. A map fragment's list updates
 * are forwarded to the list fragment next to it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Gms.Analytics;
using Android.Webkit;
using Android.Provider;
using Android.Gms.Common;

using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using AuditApp.Common;
using AuditApp.Android;

using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Services;
using Renvedor.Mobile.AL.Menu;

using GooglePlaystoreAudit = AuditApp.Android.AndroidPlaystoreAudit;
using InterceptAudit = AuditApp.Android.AndroidInterceptAudit;

using MenuItem = Renvedor.Mobile.AL.Menu.MenuItem;


namespace Renvedor.AndroidApp
{
	/// <summary>
	/// ConfigurationChanges includes Orientation, so rotating the device does not recreate the
	/// activity; Android calls OnConfigurationChanged instead, which passes the change on to the
	/// drawer toggle. The label is empty because OnCreate sets the title from app_name.
	/// </summary>
	[Activity(Label = "", Icon = "@drawable/icon", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation)]
	public class MainActivity : FragmentActivityBase, IPositiveResponseInterceptCallback
	{
		/// <summary>
		/// Does no work; all setup happens in OnCreate, because views and intent data are not
		/// available before then.
		/// </summary>
		public MainActivity() { }

		#region Private Utility Properties
		
		/// <summary>
		/// Lock object for SubscribeToUpdates, so that checking and setting _bSubscribed happens as
		/// one step.
		/// </summary>
		protected object _oLocker = new object();
		/// <summary>
		/// Filled from the "LoadType" extra in OnCreate, defaulting to "HOME". It drives the switch
		/// in both frame loaders, and values that match no case fall through to their default
		/// branches.
		/// </summary>
		private string _sLoadType;										// Load Type
		
		/// <summary>
		/// Assigned from SupportFragmentManager near the end of OnCreate, after the drawer click
		/// handler is attached; the handler only runs on a later tap, so the field is set by the
		/// time it is read.
		/// </summary>
		private Android.Support.V4.App.FragmentManager _fmFragmentManager;	// Fragment Manager
		/// <summary>
		/// The drawer itself; the menu list below is the view passed to its Open, Close and
		/// IsDrawerOpen calls.
		/// </summary>
		private DrawerLayout _dlDrawerLayout;							// Drawer Layout
		private Android.Support.V7.App.ActionBarDrawerToggle _abdtDrawerToggle;	// Action Bar Drawer Layout
		private Android.Support.V7.Widget.Toolbar _tToolbar;			// Toolbar
		private ListView _lmMenuList;			                        // Menu List
		private MenuAdapter _maMenuAdapter;								// Menu Adapter
		/// <summary>
		/// The drawer click handler indexes this list by the clicked position, so it must hold the
		/// same items in the same order as the adapter; OnUpdateMenuNavigation replaces both
		/// together.
		/// </summary>
		private List<MenuItem> _miMenuItems;							// Menu Items

		/// <summary>
		/// Only set by the map switch action in OnOptionsItemSelected and reused there for the
		/// fragments it commits.
		/// </summary>
		private Android.Support.V4.App.Fragment _fPrimaryFragment;		// PrimaryFragment
		private Android.Support.V4.App.Fragment _fSecondaryFragment;	// Secondary Fragment		

		/// <summary>
		/// Kept so that map list updates can be forwarded to the list shown beside the map, and so
		/// that OnPause and OnResume can detach and reattach the map handler.
		/// </summary>
		protected CampListFragment _fCampListFragment;					// Current Camp List Fragment 
		protected CampMapFragment _fCampMapFragment;					// Current Camp Map Fragment
		protected CampReserveFragment _fCampReserveFragment;			// Current Camp Reserve Fragment

		/// <summary>
		/// Handlers are stored in fields so that UnsubscribeToUpdates can remove the same delegate
		/// instances; a new lambda written at removal would not match the one added.
		/// </summary>
		private EventHandler<UpdatingEventArgs> _ueaLocationSerivceUpdateHandler;
		private EventHandler<UpdatingEventArgs> _ueaContentUpdateServiceUpdateHandler;
		private EventHandler<UpdatingEventArgs> _ueaContentUpdateServiceStartedHandler;
		/// <summary>
		/// Held so that OnDestroy can detach this activity's feedback handler from the
		/// InterceptAudit singleton, which outlives the activity.
		/// </summary>
		private EventHandler<UserRespondedEventArgs> _ureaUserRespondedHandler;

		/// <summary>
		/// Set to true at the end of SubscribeToUpdates and to false by UnsubscribeToUpdates. It
		/// stops a second subscription when OnCreate, OnResume and FinishedInitializing each call
		/// SubscribeToUpdates.
		/// </summary>
		protected bool _bSubscribed = false; // A flag for checking if this activity is still subscribed to updates

		/// <summary>
		/// Given to the Play Store audit singleton in OnCreate as its UsesUntilPrompt count.
		/// </summary>
		private const int _iREVIEW_USES_UNTIL_PROMPT = 5;
		private Tracker _tGoogleAnalyticsTracker;
		/// <summary>
		/// One minute (0 hours, 1 minute, 0 seconds), given to the Play Store audit singleton as
		/// TimeUntilPrompt.
		/// </summary>
		private TimeSpan _tsREVIEW_TIME_UNTIL_PROMPT = new TimeSpan(0, 1, 0);
		#endregion

		#region Utility Methods

		/// <summary>
		/// Does nothing beyond the base implementation.
		/// </summary>
		protected override void OnStart ()
		{
			base.OnStart ();
		}

		/// <summary>
		/// Does nothing beyond the base implementation.
		/// </summary>
		protected override void OnStop ()
		{
			base.OnStop ();
		}

		protected override void OnDestroy ()
		{
			// Removes the exact delegate stored when OnCreate subscribed, so that the singleton no
			// longer references this destroyed activity or shows dialogs on it.
			base.OnDestroy ();
			((InterceptAudit)InterceptAudit.Instance).UserResponded -= _ureaUserRespondedHandler;
		}

		/// <summary>
		/// Refresh Primary Menu
		/// </summary>
		public void OnUpdateMenuNavigation() {
			// Rebuilds the item list on the calling thread, then pushes it to the adapter on the
			// UI thread, because adapter data and NotifyDataSetChanged must be touched from the UI
			// thread. The field is replaced first so the click handler indexes the new list.
			_miMenuItems = Renvedor.AL.Menu.FlyOutNavigation.GetFlyoutMenuItems (this);
			this.RunOnUiThread (() => {
				_maMenuAdapter.UpateMenuItems (_miMenuItems);
				_maMenuAdapter.NotifyDataSetChanged ();
			});
		}

		/// <summary>
		/// MAIN - On Account Deleted Event
		/// </summary>
		public void OnVkrAccountDeleted() {

			// Update Secondary Fragment
			if( IsDualPane )
				LoadSecondaryFragment(new BlankRewardsLogoFragment());
		}

		public void OnFilterChanged ()
		{
			// Raises OnHandleFilterChanged only in dual pane, where a list and its companion
			// fragment are visible together; in single pane no subscriber is notified.
			if (IsDualPane) {
				OnHandleFilterChanged (this, new EventArgs ());
			}
		}

		public void AttachThis(CampMapFragment cmfFragment)
		{
			// Removing before adding keeps a single subscription even if AttachThis is called
			// again with the same fragment, because removing a handler that was never added does
			// nothing.
			_fCampMapFragment = cmfFragment;

			if(_fCampMapFragment != null) {
				_fCampMapFragment.OnMapListUpdated -= MainActivity_OnMapListUpdated;
				_fCampMapFragment.OnMapListUpdated += MainActivity_OnMapListUpdated;
			}
		}
		public void AttachThis(CampListFragment clfFragment)
		{
			// The list fragment needs no event wiring; it receives map results through
			// MainActivity_OnMapListUpdated.
			_fCampListFragment = clfFragment;
		}

		/// <summary>
		/// Starts with an empty delegate, so raising the event never needs a null check even when
		/// nothing has subscribed.
		/// </summary>
		public event EventHandler<EventArgs> OnHandleFilterChanged = delegate { };

		#endregion

		#region - Test IPositiveResponseInterceptCallback implementation -

		public bool OnPositiveUserResponse ()
		{
			// Shows a yes/no list; index 0 is the first entry, the "yes" string, and only that
			// choice opens the store page. Any other choice, or dismissing the dialog, does
			// nothing.
			ShowProceedToAppStorePrompt (Application.Context.GetString(Resource.String.review_positive_response_title), new[] { Application.Context.GetString(Resource.String.review_positive_response_button_yes), Application.Context.GetString(Resource.String.review_positive_response_button_no) }, result => {
				if (result == 0) {
					AndroidAuditUtils.OpenAppStore (this);
				}
			});
			// Always returns false once the prompt is shown; opening the store happens later in
			// the dialog callback, not through this return value.
			return false;
		}

		void ShowProceedToAppStorePrompt (string title, string[] buttons, Action<int> selectedCallback)
		{
			// Builds a list dialog in which each button string is one item, so the tapped index
			// e.Which lines up with the buttons array; a null callback just lets the dialog close.
			var builder = new Android.App.AlertDialog.Builder (this);
			builder.SetTitle (title);
			builder.SetItems (buttons, (sender, e) => {
				if (selectedCallback != null)
					selectedCallback (e.Which);
			});
			// NOTE: This will not show, if calls with negative response listeners .Show() should be the last call
			builder.Create ();
			// Show builds and displays its own dialog, so the instance returned by the Create call
			// above is never used.
			builder.Show ();
		}

		#endregion

		#region - Android Interface Methods -

		/// <summary>
		/// Raises the create event.
		/// </summary>
		/// <param name="bundle">Bundle.</param>
		protected override void OnCreate (Bundle bundle)
		{
			////////////////////////////////////////////////////////////////
			// PREREQ VIEW
			////////////////////////////////////////////////////////////////
			// Request for special window features should always
			// be before any setting of the view
			RequestWindowFeature(global::Android.Views.WindowFeatures.IndeterminateProgress);

			// Perform Location Service Checks
			CheckLocationServices ();
			// Creates the cookie sync singleton before OnResume and OnPause call StartSync and
			// StopSync on it.
			CookieSyncManager.CreateInstance(this);

			// Read once here and captured by both the feedback handler and the drawer click
			// handler, so accounts added or removed later are not seen by those closures.
			var lAccounts = App.Current.Preferences.GetVkrAccounts();
			((GooglePlaystoreAudit)GooglePlaystoreAudit.Instance).UsesUntilPrompt = _iREVIEW_USES_UNTIL_PROMPT;
			((GooglePlaystoreAudit)GooglePlaystoreAudit.Instance).TimeUntilPrompt = _tsREVIEW_TIME_UNTIL_PROMPT;
			((InterceptAudit)InterceptAudit.Instance).PromptTitle = Application.Context.GetString(Resource.String.review_intercept_prompt_title);
			// Button positions will be re-ordered for Android
			((InterceptAudit)InterceptAudit.Instance).PositiveButtonText = Application.Context.GetString(Resource.String.review_intercept_button_positive);
			((InterceptAudit)InterceptAudit.Instance).NegativeButtonText = Application.Context.GetString(Resource.String.review_intercept_button_negative);
			// The identifier text field is hidden when the first account has primary information,
			// because name and email then come from that account, and shown when the first account
			// lacks it. With no accounts the property is left unchanged.
			if (lAccounts != null && lAccounts.Count > 0) {
				if (lAccounts[0].PrimaryInformation != null) {
					((InterceptAudit)InterceptAudit.Instance).ShowUserIdentifierTextfield = false;
				} else {
					((InterceptAudit)InterceptAudit.Instance).ShowUserIdentifierTextfield = true;
				}
			}

			((InterceptAudit)InterceptAudit.Instance).OnPositiveResponseCallback = this;
			((InterceptAudit)InterceptAudit.Instance).UserResponded += _ureaUserRespondedHandler = async (sender, e) => {

				// A new client is created for each feedback response, and the using block disposes
				// it only after the awaited send has finished.
				using(var hcClient = new HttpClient(new ModernHttpClient.NativeMessageHandler())) {
					var fbService = new FeedbackBLL("YOUR_FEEDBACK_COMPANY", "YOUR_FEEDBACK_API_KEY", "android-app-feedback", hcClient);

					string sManufacturer = Build.Manufacturer;
					// Joins manufacturer and model with a space; for example, manufacturer "Maker"
					// and model "M1" give "Maker M1".
					string sPhoneModel = Build.Manufacturer + " " + Build.Model;

					// Get Version Number
					string sVersionNumber = "Version Unknown";

					// Looks up this app's own package with flags 0; a version name of "2.1" gives
					// "Version 2.1", and a null result keeps "Version Unknown".
					var vPackage = PackageManager.GetPackageInfo (PackageName, 0);

					if (vPackage != null) {
						sVersionNumber = "Version " + vPackage.VersionName;
					}

					// Get Accounts

					var sAccountsList = string.Empty;

					if (lAccounts != null && lAccounts.Count > 0) {
						// Comma-joins the card numbers of all stored accounts; for example, cards
						// "111" and "222" give "111, 222". The result stays empty when there are
						// no accounts.
						sAccountsList = String.Join (", ", (from x in lAccounts select x.CardNumber).ToArray ());
					}

					// Get Profile Information
					var cpFeedbackProfile = new ContentProfileFactory ().Construct ();

					var sEmail = "";
					var sName = "";
					// This choice mirrors the text field rule above. If the first account has
					// details, the name and email come from it. If it has none, the email is what
					// the user typed and the name stays empty. With no accounts, both come from
					// what the user typed.
					if (lAccounts != null && lAccounts.Count > 0) {
						if (lAccounts[0].PrimaryInformation != null) {
							sName = lAccounts[0].PrimaryInformation.FirstName + " " + lAccounts[0].PrimaryInformation.LastName;
							sEmail = lAccounts[0].PrimaryInformation.EmailAddress;
						} else {
							sEmail = e.UserId;
						}
					} else {
						sName = e.UserId;
						sEmail = e.UserId;
					}

					// Build.VERSION.Sdk is the platform API level as a string.
					var sAndroidVersion = Build.VERSION.Sdk;

					// Sends the message, device, version, content revision and card list in one
					// call; only a Success status shows the confirmation, and any other status
					// ends silently.
					var fsResult = await fbService.SendMessageAsync (sName, sEmail, e.UserResponse, sPhoneModel, sAndroidVersion.ToString(), sVersionNumber, cpFeedbackProfile.Revision, sAccountsList);

					if (fsResult == FeedbackBLL.FeedbackStatus.Success) {
						var dFeedback = new Android.App.AlertDialog.Builder (this).Create ();
						dFeedback.SetIcon (Android.Resource.Drawable.IcDialogAlert);
						dFeedback.SetTitle ("Success!");
						dFeedback.SetMessage ("Your feedback has been sent. Thank you!");
						// The OK handler does nothing, so tapping it just closes the dialog.
						dFeedback.SetButton ("OK", (s, ev) => {
							return;
						});
						dFeedback.Show ();
					}
				}
			};


			////////////////////////////////////////////////////////////////
			// Get LOAD TYPE
			////////////////////////////////////////////////////////////////

			_sLoadType = Intent.GetStringExtra("LoadType") ?? "HOME";
			
			////////////////////////////////////////////////////////////////
			// CORE: Create and set content view
			////////////////////////////////////////////////////////////////
			
			base.OnCreate(bundle);
			// Must follow base.OnCreate, and every FindViewById below depends on this layout
			// having been set.
			SetContentView(Resource.Layout.main);

			// The profile tells whether cached content exists; the background preload below runs
			// only when it does.
			ContentProfile cpProfile = new ContentProfileFactory ().Construct ();

			// If we have valid data, preload campgrounds as we specifically had some crashes
			// here reported from devices that we could not simulate or debug and this was the
			// only call not directly wrapped in an exception handler
			if (cpProfile.IsDataAvailable) {
				// Runs on a thread-pool task so OnCreate is not blocked. The push token refresh
				// runs after the preload in the same task, so it is also off the UI thread, and
				// any exception from either is swallowed.
				Task.Factory.StartNew (() => {
					try {
						CampgroundsBLL camBLL = new CampgroundsBLL (cpProfile);
						camBLL.PreloadCampgrounds (false);

						// Download notification id within this task partition

						UpdatePushNotificationID ();
					} catch (Exception) {
						// A service exception here must not crash the app,
						// so it is simply ignored
					}
				});
			}

			////////////////////////////////////////////////////////////////
			// PREREQ: Supporting components for view (like top bar)
			////////////////////////////////////////////////////////////////
			
			_dlDrawerLayout = FindViewById<DrawerLayout> (Resource.Id.drawer_layout);
			_lmMenuList = FindViewById<ListView> (Resource.Id.left_drawer);

			_tToolbar = FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
			// Makes the toolbar the support action bar, which the SupportActionBar calls below
			// require.
			SetSupportActionBar (_tToolbar);

			// Enables the home indicator; taps on it arrive in OnOptionsItemSelected as
			// Android.Resource.Id.Home and toggle the drawer.
			SupportActionBar.SetHomeButtonEnabled (true);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.Title = GetString(Resource.String.app_name);

			// Inflates the same menu resource that OnCreateOptionsMenu inflates, this time
			// directly onto the toolbar.
			_tToolbar.InflateMenu (Resource.Menu.main);

			// Links the drawer to the toolbar's indicator; the two string resources describe the
			// open and close actions for accessibility. OnPostCreate calls SyncState on it.
			_abdtDrawerToggle = new Android.Support.V7.App.ActionBarDrawerToggle (this, _dlDrawerLayout, _tToolbar, Resource.String.main_menu_label, Resource.String.main_menu_options_content_description);
			_miMenuItems = Renvedor.AL.Menu.FlyOutNavigation.GetFlyoutMenuItems (this);
			_maMenuAdapter = new MenuAdapter (this, _miMenuItems);

			// Items are matched by title against localized string resources, so each item title
			// must equal one of those strings exactly. A title that matches none leaves both
			// fragments null, and the tap only checks the item and closes the drawer.
			_lmMenuList.Adapter = _maMenuAdapter;
			_lmMenuList.ItemClick += (sender, e) => {
				var sSelectedItemTitle = _miMenuItems[e.Position].Title;

				// fF1 goes into PrimaryFrame; fF2 goes into SecondaryFrame and is used only in
				// dual pane.
				Android.Support.V4.App.Fragment fF1 = null, fF2 = null;

				// Example: in dual pane, Home gives HomeFragment on the left and HomeLogoFragment
				// on the right; in single pane only HomeFragment is shown.
				if( sSelectedItemTitle == GetString(Resource.String.main_menu_home) ) {
					if( IsDualPane ) {
						fF1 = new HomeFragment();
						fF2 = new HomeLogoFragment();
					} else {
						fF1 = new HomeFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_campgrounds_nearby) ) {
					fF1 = new CampListFragment();
					Bundle bFragmentArgs = new Bundle();
					bFragmentArgs.PutString("ListType", CampListFragment.ListTypes.Nearby.ToString());
					fF1.Arguments = bFragmentArgs;
					
					if( IsDualPane ) {
						fF2 = new BlankLogoFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_campgrounds_map) ) {
					// Dual pane shows the nearby list beside a map. Single pane replaces that list
					// with the map alone.
					fF1 = new CampListFragment();
					Bundle bFragmentArgs = new Bundle();
					bFragmentArgs.PutString("ListType", CampListFragment.ListTypes.Nearby.ToString());
					fF1.Arguments = bFragmentArgs;
					
					if( IsDualPane ) {
						fF2 = new CampMapFragment();

						// Both fragments are stored so that MainActivity_OnMapListUpdated,
						// OnResume and OnPause can reach them.
						_fCampMapFragment = fF2 as CampMapFragment;
						_fCampListFragment = fF1 as CampListFragment;
					} else {
						// In single pane the list created above is discarded, and only the map is
						// shown.
						fF1 = new CampMapFragment();
						_fCampMapFragment = fF1 as CampMapFragment;
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_campgrounds_find) ) {
					fF1 = new CampListFragment();
					Bundle bFragmentArgs = new Bundle();
					bFragmentArgs.PutString("ListType", CampListFragment.ListTypes.Find.ToString());
					fF1.Arguments = bFragmentArgs;
					
					if( IsDualPane ) {
						fF2 = new BlankLogoFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_campgrounds_recent) ) {
					fF1 = new CampListFragment();
					Bundle bFragmentArgs = new Bundle();
					bFragmentArgs.PutString("ListType", CampListFragment.ListTypes.Recent.ToString());
					fF1.Arguments = bFragmentArgs;
					
					if( IsDualPane ) {
						fF2 = new BlankLogoFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_campgrounds_favorites) ) {
					fF1 = new CampListFragment();
					Bundle bFragmentArgs = new Bundle();
					bFragmentArgs.PutString("ListType", CampListFragment.ListTypes.Favorite.ToString());
					fF1.Arguments = bFragmentArgs;
					
					if( IsDualPane ) {
						fF2 = new BlankLogoFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_rewards) ) {
					if( IsDualPane ) {
						fF1 = new RewardsAccountFragment();
						fF2 = new BlankRewardsLogoFragment();
					} else {
						fF1 = new RewardsAccountFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_settings) ) {
					// In dual pane, settings appear on the right with Home on the left; in single
					// pane they take the whole screen.
					if( IsDualPane ) {
						fF1 = new HomeFragment();
						fF2 = new SettingsPreferencesFragment();
					} else {
						fF1 = new SettingsPreferencesFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_account_summary) ) {
					// The account summary, reservations and card entries share one pattern: in
					// dual pane the account fragment is on the left with the detail on the right,
					// and in single pane only the detail is shown.
					if( IsDualPane ) {
						fF1 = new RewardsAccountFragment();
						fF2 = new RewardsSummaryFragment();
					} else {
						fF1 = new RewardsSummaryFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_account_reservations) ) {
					if( IsDualPane ) {
						fF1 = new RewardsAccountFragment();
						fF2 = new RewardsHistoryFragment();
					} else {
						fF1 = new RewardsHistoryFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_account_vkr_card) ) {
					if( IsDualPane ) {
						fF1 = new RewardsAccountFragment();
						fF2 = new RewardsCardFragment();
					} else {
						fF1 = new RewardsCardFragment();
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_offers) ) {
					// Uses the account list captured in OnCreate: with at least one account the
					// offer categories are shown, otherwise the no-account fragment is shown.
					if( lAccounts.Count > 0 ) {
						if( IsDualPane ) {
							fF1 = new OfferCategoriesFragment();
							fF2 = new BlankLogoFragment();
						} else {
							fF1 = new OfferCategoriesFragment();
						}
					} else {
						if( IsDualPane ) {
							fF1 = new HomeFragment();
							fF2 = new OfferNoAccountFragment();
						} else {
							fF1 = new OfferNoAccountFragment();
						}
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_notifications) ) {
					// The notification list gets ListType All in both modes; in dual pane it goes
					// on the right with Home on the left.
					if( IsDualPane ) {
						Bundle bFragmentArgs = new Bundle();
						bFragmentArgs.PutString("ListType", NotificationListFragment.ListTypes.All.ToString());
						fF2 = new NotificationListFragment();
						fF2.Arguments = bFragmentArgs;
						
						fF1 = new HomeFragment();
					} else {
						Bundle bFragmentArgs = new Bundle();
						bFragmentArgs.PutString("ListType", NotificationListFragment.ListTypes.All.ToString());
						fF1 = new NotificationListFragment();
						fF1.Arguments = bFragmentArgs;
					}
				} else if( sSelectedItemTitle == GetString(Resource.String.main_menu_about) ) {
					if( IsDualPane ) {
						fF1 = new HomeFragment();
						fF2 = new AboutFragment();
					} else {
						fF1 = new AboutFragment();
					}
				} else if (sSelectedItemTitle == GetString(Resource.String.main_menu_feedback)) {
					if (IsDualPane) {
						fF1 = new HomeFragment();
						fF2 = new FeedbackFragment();
					} else {
						fF1 = new FeedbackFragment();
					}
				}
				
				// The item is marked checked and the drawer closes even when no fragment matched
				// the title.
				_lmMenuList.SetItemChecked(e.Position, true);
				_dlDrawerLayout.CloseDrawer(_lmMenuList);
				
				if(fF1 != null) {
					// Load First Fragment
					if( IsDualPane ) {
						// Both frames are replaced in one transaction with one back-stack entry,
						// so Back restores the previous pair together.
						_fmFragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fF1).Replace(Resource.Id.SecondaryFrame, fF2).AddToBackStack(null).Commit();
					} else {
						_fmFragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fF1).AddToBackStack(null).Commit();
					}
				}
				
			};
			
			// Registering the toggle as a listener makes the indicator follow the drawer as it
			// opens and closes.
			_dlDrawerLayout.AddDrawerListener (_abdtDrawerToggle);
			
			////////////////////////////////////////////////////////////////////////////////
			// FRAGMENTS 
			////////////////////////////////////////////////////////////////////////////////
			
			// Fragment Manager
			_fmFragmentManager = SupportFragmentManager;
			
			// Default Fragment
			View fVisibility = FindViewById (Resource.Id.SecondaryFrame);
			// Dual pane is chosen by the inflated layout: SecondaryFrame must exist and be
			// visible.
			IsDualPane = fVisibility != null && fVisibility.Visibility == ViewStates.Visible;

			// Load Content Into Both Frames
			LoadPrimaryFrame ();
			
			if (IsDualPane) {
				// The second frame is filled only in dual pane; in single pane it is absent or
				// hidden.
				LoadSecondaryFrame();
			}
			
			// Subscribe to location updates to notifications page if we are initialized
			if(App.Current.IsInitialized) {
				// Subscribes now if the app is already initialized; otherwise FinishedInitializing
				// subscribes later. The indicator then shows whether a content update is in
				// progress.
				SubscribeToUpdates();

				//Hide the progress bar if we are not currently updating content
				if (App.Current.ContentUpdateService.ContentUpdating) {
					SetSupportProgressBarIndeterminateVisibility (true);
				} else {
					SetSupportProgressBarIndeterminateVisibility (false);
				}
			}
		}

		/// <summary>
		/// Updates the google cloud messaging ID.
		/// </summary>
		void UpdatePushNotificationID ()
		{
			// Writes the current Firebase token to the debug log before any checks.
			Android.Util.Log.Debug ("MainActivity", "Firebase Token: " + Firebase.Iid.FirebaseInstanceId.Instance.Token);

			// The refresh only goes ahead with a network connection and Google Play Services
			// reporting Success.
			DeviceProfile dpProfile = new DeviceProfileFactory ().Construct ();
			// GET GOOGLE PLAY SERVICES ID
			if (dpProfile.HasConnection) {
				if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable (ApplicationContext) == ConnectionResult.Success) {
                    // Update Notification ID
                    UserPreference uP = null;

					ContentProfile cpProfile = new ContentProfileFactory ().Construct ();

					// Refreshes the stored content profile before the preferences are read.
					App.Current.Preferences.UpdateContentProfile(cpProfile);
                    
					// Get UserPreferences
					if (cpProfile.IsPreferencesAvailable) {
                        uP = App.Current.Preferences.GetUserPreferences ();

						// A new token is fetched when none is stored, or when the stored one was
						// registered more than 7 days ago. For example, a token registered on day
						// 1 gives day 8 < day 9, so it is refreshed on day 9. Otherwise an unsent
						// token is sent to the server, so a new token reaches the server on a
						// later call.
						if (String.IsNullOrEmpty (uP.PushNotificationID) || (!String.IsNullOrEmpty (uP.PushNotificationID) && uP.PushNotificationRegistered.AddDays (7) < DateTime.Now)) {
							try {
								// FIREBASE
								var regId = Firebase.Iid.FirebaseInstanceId.Instance.Token;

								// An empty token leaves the preferences unchanged, so the next
								// call tries again.
								if(!String.IsNullOrEmpty(regId)) {
									uP.PushNotificationRegistered = DateTime.Now;
									uP.PushNotificationID = regId;
									uP.PushNotificationIDSent = false;
									App.Current.Preferences.Update(uP);
								}
							} catch(Exception) {
								// Avoid crashes here caused by the messaging services
							}
						} else if ( !uP.PushNotificationIDSent ) {
							try {
								ContentProfile cProfile = new ContentProfileFactory ().Construct ();
								NotificationBLL notbll = new NotificationBLL (dpProfile, cProfile);

                                // Registers the stored ID with the notification service under the
                                // "ANDROID" platform label.
                                notbll.RegisterDevice (uP.PushNotificationID, "ANDROID");

								// Marked as sent only after RegisterDevice returns without
								// throwing; a failure keeps the flag false so the next call
								// retries.
								uP.PushNotificationIDSent = true;
								App.Current.Preferences.Update(uP);
							} catch(Exception) {
								// Just block any API issues here from affecting the user until services are properly tested
							}
						}
                    }
                }
            }
        }
        /// <summary>
        /// Checks for Location Services
        /// </summary>
		public void CheckLocationServices()
		{
			// Show only if the message hasn't been shown yet
			if (!App.Current.HasShownNoConnectionMessage) {

				// Runs only while the session flag is unset and stored preferences are available;
				// that flag is set only by the dialog buttons below.
				var cpProfile = new ContentProfileFactory ().Construct ();
				if (cpProfile.IsPreferencesAvailable) {
					App.Current.Preferences.UpdateContentProfile (cpProfile);

					// Check to see if we've shown this dialog before
					var aPreference = App.Current.Preferences.GetAppPreferences ();
					// The persisted HasDisplayedNoGPS flag limits these prompts to one showing
					// across launches. It is set as soon as any of the dialogs below is shown. If
					// no dialog is needed it stays false, so the checks repeat on the next launch.
					if (aPreference == null || !aPreference.HasDisplayedNoGPS) {
						// A missing preference row is created and added first, so that the Update
						// calls below have a stored entry to change.
						if (aPreference == null) {
							// create the preference entry, as the splash does, to keep the flag below
							aPreference = new AppPreference ();
							App.Current.Preferences.Add<AppPreference> (aPreference);
						}

						// GPS or NETWORK
						var dpProfile = new DeviceProfileFactory ().Construct ();
						// With neither GPS nor network location enabled, the general prompt is
						// shown; "Enable" opens the system location settings.
						if (!dpProfile.GpsEnabled && !dpProfile.LocationNetworkEnabled) {
							Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
							alert.SetTitle (@"GPS/Location Services Disabled");
							alert.SetMessage (@"Please enable GPS/Location Services.  The app will continue to function but some nearby/mapping functionality will be limited.");
							alert.SetCancelable (true);
							alert.SetNegativeButton ("Skip", (a, c) => {
								App.Current.HasShownNoConnectionMessage = true;
							});
							alert.SetPositiveButton ("Enable", (a, c) => {
								App.Current.HasShownNoConnectionMessage = true;
								Intent gpsOptionsIntent = new Intent (global::Android.Provider.Settings.ActionLocationSourceSettings);
								StartActivity (gpsOptionsIntent);
							});
							alert.Show ();

							aPreference.HasDisplayedNoGPS = true;
							App.Current.Preferences.Update (aPreference);
						} else {
							// Make sure location services (gps or network) are available
							string sLocationProviders = Settings.Secure.GetString (ContentResolver, Settings.Secure.LocationProvidersAllowed);

							// Has no location providers
							if (string.IsNullOrEmpty (sLocationProviders)) {
								Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
								alert.SetTitle (@"Location Services Disabled");
								alert.SetMessage (@"Please enable Location Services.  The app will continue to function but some gps/nearby functionality will be limited.");
								alert.SetCancelable (true);
								alert.SetNegativeButton ("Skip", (a, c) => {
									App.Current.HasShownNoConnectionMessage = true;
								});
								alert.SetPositiveButton ("Enable", (a, c) => {
									App.Current.HasShownNoConnectionMessage = true;
									Intent gpsOptionsIntent = new Intent (global::Android.Provider.Settings.ActionLocationSourceSettings);
									StartActivity (gpsOptionsIntent);
								});
								alert.Show ();

								aPreference.HasDisplayedNoGPS = true;
								App.Current.Preferences.Update (aPreference);
							} else {
								// Has location providers but GPS not available
								if (!dpProfile.HasGps) {

									Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
									alert.SetTitle (@"Gps");
									alert.SetMessage (@"Your device does not appear to have GPS.  The app will continue to function but some nearby/mapping functionality will be limited.");
									alert.SetCancelable (false);
									alert.SetPositiveButton ("OK", (a, c) => {
										App.Current.HasShownNoConnectionMessage = true;
									});
									alert.Show ();

									aPreference.HasDisplayedNoGPS = true;
									App.Current.Preferences.Update (aPreference);
								} else {
									// Does not have Network (Cell / WiFi) then prompt to enable as well
									if (!sLocationProviders.Contains ("network")) {
										Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
										alert.SetTitle (@"Improve My Location");
										alert.SetMessage (@"Not all location sources are currently enabled.  For the fastest and most accurate location detection please enable all location services.");
										alert.SetCancelable (true);
										alert.SetNegativeButton ("Skip", (a, c) => {
											App.Current.HasShownNoConnectionMessage = true;
										});
										alert.SetPositiveButton ("Enable", (a, c) => {
											App.Current.HasShownNoConnectionMessage = true;
											Intent gpsOptionsIntent = new Intent (global::Android.Provider.Settings.ActionLocationSourceSettings);
											StartActivity (gpsOptionsIntent);
										});
										alert.Show ();

										aPreference.HasDisplayedNoGPS = true;
										App.Current.Preferences.Update (aPreference);
									}
								}
							}
						}
						
					}
				}
			}
		}

		/// <summary>
		/// Raises the create options menu event
		/// </summary>
		/// <returns>The create options menu.</returns>
		/// <param name="menu">Menu.</param>
		public override bool OnCreateOptionsMenu (Android.Views.IMenu menu)
		{
			// Inflates the same menu resource that OnCreate already inflated onto the toolbar.
			MenuInflater.Inflate (Resource.Menu.main, menu);
			return base.OnCreateOptionsMenu (menu);
		}

		/// <summary>
		/// Raises the options item selected event
		/// </summary>
		/// <returns>The options item selected.</returns>
		/// <param name="item">Item.</param>
		public override bool OnOptionsItemSelected (Android.Views.IMenuItem iItem)
		{
			// Show Nearby Campgrounds on Map
			if (iItem.ItemId == Resource.Id.menu_map_switch) {
				
				// The analytics event is sent before the connection check, so taps are counted
				// even when the map cannot open.
				App.Current.AnalyticsTracker.Send (new HitBuilders.EventBuilder ()
				                                   .SetCategory ("Actionbar")
				                                   .SetAction ("Button Click: Nearby Map")
				                                   .Build ());
				
				DeviceProfileFactory dpfFactory = new DeviceProfileFactory ();
				var dpProfile = dpfFactory.Construct ();
				
				// Without a connection the map is not opened, and a short toast explains why.
				if (dpProfile.HasConnection) {
					// Dual pane shows a nearby list with a map beside it, and both fragments are
					// stored for update forwarding; single pane shows the map alone.
					if (IsDualPane) {
						
						// LIST FRAGMENT
						_fPrimaryFragment = new CampListFragment ();
						Bundle bNearbyArgs = new Bundle ();
						bNearbyArgs.PutString ("ListType", CampListFragment.ListTypes.Nearby.ToString ());
						_fPrimaryFragment.Arguments = bNearbyArgs;
						
						_fCampListFragment = _fPrimaryFragment as CampListFragment;
						
						// MAP FRAGMENT
						_fSecondaryFragment = new CampMapFragment ();
						_fCampMapFragment = _fSecondaryFragment as CampMapFragment;
						
					} else {
						// MAP FRAGMENT
						_fPrimaryFragment = new CampMapFragment ();
						_fCampMapFragment = _fPrimaryFragment as CampMapFragment;
					}
					
					// The two frames are replaced in separate transactions, each with its own
					// back-stack entry, so the first Back press undoes the secondary frame and a
					// second undoes the primary.
					if (_fPrimaryFragment != null) {
						// Load First Fragment
						_fmFragmentManager.BeginTransaction ().Replace (Resource.Id.PrimaryFrame, _fPrimaryFragment).AddToBackStack (null).Commit ();
					}
					
					if (_fSecondaryFragment != null) {
						// Load Secondary Fragment
						_fmFragmentManager.BeginTransaction ().Replace (Resource.Id.SecondaryFrame, _fSecondaryFragment).AddToBackStack (null).Commit ();
					}

				} else {
					// Alert the user that they don't currently have network connection for new content
					Toast.MakeText (ApplicationContext, ApplicationContext.GetString (Resource.String.no_nearby_map_available_toast_text), ToastLength.Short).Show ();
				}
				
				// Returns true to consume the map switch; every other item, including Home after
				// toggling the drawer, falls through to return false.
				return true;
			// Flyout Options
			} else if (iItem.ItemId == Android.Resource.Id.Home) {
				// The home indicator toggles the drawer and logs which way it went.
				if (_dlDrawerLayout.IsDrawerOpen (_lmMenuList)) {
					App.Current.AnalyticsTracker.Send (new HitBuilders.EventBuilder ()
					                                   .SetCategory ("Actionbar")
					                                   .SetAction ("Button Click: Flyout Close")
					                                   .Build ());
					_dlDrawerLayout.CloseDrawer (_lmMenuList);
				} else {
					App.Current.AnalyticsTracker.Send (new HitBuilders.EventBuilder ()
					                                   .SetCategory ("Actionbar")
					                                   .SetAction ("Button Click: Flyout Open")
					                                   .Build ());
					_dlDrawerLayout.OpenDrawer (_lmMenuList);
				}
			}
			return false;
		}

		/// <summary>
		/// Call Launch to Homepage
		/// </summary>
		/// <param name="sLoadType">S load type.</param>
		private void LaunchMain(string sLoadType)
		{
			// Starts a new instance of this activity whose "LoadType" extra is read by OnCreate to
			// choose the first fragments.
			Intent i = new Intent (this, typeof(MainActivity));
			i.PutExtra ("LoadType", sLoadType);
			StartActivity (i);
		}
		
		
		/// <summary>
		/// Raises the post create event
		/// </summary>
		/// <param name="bSavedInstanceState">Saved instance state.</param>
		protected override void OnPostCreate (Bundle bSavedInstanceState)
		{
			base.OnPostCreate (bSavedInstanceState);
			// Called after any saved state is restored, so the indicator matches whether the
			// drawer is open.
			_abdtDrawerToggle.SyncState ();
		}
		
		/// <summary>
		/// Raises the configuration changed event
		/// </summary>
		/// <param name="configurationNew">New Configuration.</param>
		public override void OnConfigurationChanged (Configuration cNewConfig)
		{
			base.OnConfigurationChanged (cNewConfig);
			// Needed because rotation does not recreate the activity, so the toggle must be told
			// about the new configuration here.
			_abdtDrawerToggle.OnConfigurationChanged (cNewConfig);
		}
		
		/// <summary>
		/// Load first fragment
		/// </summary>
		private void LoadPrimaryFrame()
		{
			// Set inital fragment, when relaunching
			var fFragment = _fmFragmentManager.FindFragmentById (Resource.Id.PrimaryFrame);
			
			// Adds a fragment only when PrimaryFrame is empty; when the FragmentManager has
			// restored one after recreation, nothing is added.
			if (fFragment == null) {
				// Load First Fragment
				Bundle fragmentArgs = null;
				
				switch (_sLoadType) {
				// Home	
				case "HOME":
					fFragment = new HomeFragment ();
					break;
				// Quick Links
				case "FIND":
					fFragment = new CampListFragment ();
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Find.ToString ());
					fFragment.Arguments = fragmentArgs;
					break;
				// VKR Rewards
				case "VKR":
					fFragment = new RewardsListFragment ();
					break;
				// Notifications
				case "NOTIFY":
					
					// In dual pane, NOTIFY shows Home on the left and LoadSecondaryFrame puts the
					// notification list on the right.
					if (IsDualPane) {
						fFragment = null;
						fFragment = new HomeFragment ();
					} else {
						fFragment = new NotificationListFragment ();
					}
					
					break;
				// Settings
				case "SETTINGS":
					
					// In dual pane, SETTINGS leaves PrimaryFrame empty; the null check below skips
					// the transaction, and the settings list appears only in the secondary frame.
					if (IsDualPane) {
						fFragment = null;
					} else {
						fFragment = new SettingsListFragment ();
					}
					
					break;
				// Map Cluster
				case "MAP":
					// In dual pane, MAP shows a nearby list here and LoadSecondaryFrame adds the
					// map beside it; in single pane the map alone is shown.
					if (IsDualPane) {
						fFragment = new CampListFragment ();
						fragmentArgs = new Bundle ();
						fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Nearby.ToString ());
						fFragment.Arguments = fragmentArgs;
						
						_fCampListFragment = fFragment as CampListFragment;
					} else {
						fFragment = new CampMapFragment ();
						_fCampMapFragment = fFragment as CampMapFragment;
					}
					
					break;				
				// Nearby	
				case "NEARBY":
					fFragment = new CampListFragment ();
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Nearby.ToString ());
					fFragment.Arguments = fragmentArgs;
					break;
				// Search	
				case "SEARCH":
					fFragment = new CampListFragment ();
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Find.ToString ());
					fFragment.Arguments = fragmentArgs;
					break;
				// Recents
				case "RECENT":
					fFragment = new CampListFragment ();
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Recent.ToString ());
					fFragment.Arguments = fragmentArgs;
					break;
				// Favorites
				case "FAVORITES":
					fFragment = new CampListFragment ();
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Favorite.ToString ());
					fFragment.Arguments = fragmentArgs;
					break;
				// Rewards
				case "ACCOUNTS":
					fFragment = new RewardsAccountFragment ();
					break;
				// Marketing
				case "NOTIFY_MARKETING":
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", NotificationListFragment.ListTypes.Push.ToString ());
					fFragment = new NotificationListFragment ();
					fFragment.Arguments = fragmentArgs;
					break;
				// Local
				case "NOTIFY_CAMPGROUND":
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", NotificationListFragment.ListTypes.Local.ToString ());
					fFragment = new NotificationListFragment ();
					fFragment.Arguments = fragmentArgs;
					break;
				// Preferences
				case "PREFERENCES":
					fFragment = new SettingsPreferencesFragment ();
					break;
				// Summary
				case "SUMMARY":
					// SUMMARY, RESERVATIONS and CARDVIEW put the account fragment here in dual
					// pane, with the detail added on the right by LoadSecondaryFrame; single pane
					// shows the detail directly.
					if (IsDualPane) {
						fFragment = new RewardsAccountFragment ();
					} else {
						fFragment = new RewardsSummaryFragment ();
					}
					break;
				// Reservations
				case "RESERVATIONS":
					if (IsDualPane) {
						fFragment = new RewardsAccountFragment ();
					} else {
						fFragment = new RewardsHistoryFragment ();
					}
					break;
				// Card View
				case "CARDVIEW":
					if (IsDualPane) {
						fFragment = new RewardsAccountFragment ();
					} else {
						fFragment = new RewardsCardFragment ();
					}
					break;
				// Any other load type opens the nearby campground list.
				default:
					fFragment = new CampListFragment ();
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Nearby.ToString ());
					fFragment.Arguments = fragmentArgs;
					break;
				}
				
				if (fFragment != null) {
					// Uses Add without a back-stack entry, so this first screen is the root that
					// Back leaves from.
					_fmFragmentManager.BeginTransaction ()
												  .Add (Resource.Id.PrimaryFrame, fFragment)
												  .Commit ();
				}
				
			}
			
		}

		void MainActivity_OnMapListUpdated (object sender, MapListUpdateEventArgs e)
		{
			// Switches the list to MapList mode and fills it with the campgrounds and position the
			// map reported; nothing happens when no list fragment is attached.
			if (_fCampListFragment != null) {
				_fCampListFragment.ListType = CampListFragment.ListTypes.MapList;

				_fCampListFragment.UpdateListItems (e.Campgrounds, e.NearbyPosition);
			}
		}

		
		/// <summary>
		/// Load second fragment
		/// </summary>
		private void LoadSecondaryFrame()
		{
			// Set inital fragment, when relaunching
			var fFragment = _fmFragmentManager.FindFragmentById (Resource.Id.SecondaryFrame);
			
			// As with the primary frame, a fragment restored by the FragmentManager is kept, and
			// only an empty frame is filled.
			if (fFragment == null) {
				// Load First Fragment
				
				switch (_sLoadType) {
				// Home
				case "HOME":
					fFragment = new HomeLogoFragment ();
					break;
				// Quick Links
				case "FIND":
					fFragment = new BlankLogoFragment ();
					break;
				// VKR Rewards
				case "VKR":
					fFragment = new RewardsSummaryFragment ();
					break;
				// Notifications
				case "NOTIFY":
					fFragment = new NotificationListFragment ();
					break;
				// Settings
				case "SETTINGS":
					fFragment = new SettingsListFragment ();
					break;
				// Map Cluster
				case "MAP":
					fFragment = new CampMapFragment ();
					
					// OnCreate calls this method only in dual pane, so this check holds here and
					// the map is wired to feed the list on the left.
					if (IsDualPane) {
						(fFragment as CampMapFragment).OnMapListUpdated += MainActivity_OnMapListUpdated;
						_fCampMapFragment = fFragment as CampMapFragment;
					}
					
					break;
				// Nearby	
				case "NEARBY":
					// NEARBY puts a map beside the nearby list and wires it the same way as MAP.
					fFragment = new CampMapFragment ();
					
					if (IsDualPane) {
						(fFragment as CampMapFragment).OnMapListUpdated += MainActivity_OnMapListUpdated;
						_fCampMapFragment = fFragment as CampMapFragment;
					}
					
					break;
				// Search	
				case "SEARCH":
					// SEARCH, RECENT and FAVORITES pair their list with a details fragment on the
					// right.
					fFragment = new CampDetailsFragment ();
					break;
				// Recents
				case "RECENT":
					fFragment = new CampDetailsFragment ();
					break;
				// Favorites
				case "FAVORITES":
					fFragment = new CampDetailsFragment ();
					break;
				// Preferences
				case "PREFERENCES":
					fFragment = new BlankLogoFragment ();
					break;
				// Rewards
				case "ACCOUNTS":
					fFragment = new RewardsSummaryFragment ();
					break;
				// Summary
				case "SUMMARY":
					fFragment = new RewardsSummaryFragment ();
					break;
				// Reservations
				case "RESERVATIONS":
					fFragment = new RewardsHistoryFragment ();
					break;
				// Card View
				case "CARDVIEW":
					fFragment = new RewardsCardFragment ();
					break;
				// Marketing
				case "NOTIFY_MARKETING":
					// A variable declared in one switch section is in scope for the whole switch
					// block, which is why the next case can assign fragmentArgs without declaring
					// it.
					Bundle fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", NotificationListFragment.ListTypes.Push.ToString ());
					fFragment = new NotificationListFragment ();
					fFragment.Arguments = fragmentArgs;
					break;
				// Local
				case "NOTIFY_CAMPGROUND":
					fragmentArgs = new Bundle ();
					fragmentArgs.PutString ("ListType", NotificationListFragment.ListTypes.Local.ToString ());
					fFragment = new NotificationListFragment ();
					fFragment.Arguments = fragmentArgs;
					break;
				// Any other load type shows the blank logo fragment.
				default:
					fFragment = new BlankLogoFragment ();
					break;
				}
				
				// Every branch assigns a fragment, so this Add always has a non-null fragment and,
				// like the primary frame, skips the back stack.
				_fmFragmentManager.BeginTransaction ()
											  .Add (Resource.Id.SecondaryFrame, fFragment)
											  .Commit ();
			}
			
		}
		
		/// <summary>
		/// Raises the resume event
		/// </summary>
		protected override void OnResume ()
		{
			base.OnResume ();
			// Cookie syncing runs only while the activity is in the foreground, and OnPause stops
			// it.
			if (CookieSyncManager.Instance != null) {
				CookieSyncManager.Instance.StartSync ();
			}

			// Subscribe to location updates to notifications page if we are initialized
			if(App.Current.IsInitialized) {
				// Safe to call repeatedly, because SubscribeToUpdates returns early when already
				// subscribed.
				SubscribeToUpdates();
			}

			// Reattaches the map handler only when both a map and a list are known; OnPause
			// removes it again.
			if (_fCampMapFragment != null && _fCampListFragment != null) {
				_fCampMapFragment.OnMapListUpdated += MainActivity_OnMapListUpdated;
			}

		}
		
		/// <summary>
		/// Raises the pause event
		/// </summary>
		protected override void OnPause ()
		{
			base.OnPause ();
			if (CookieSyncManager.Instance != null) {
				CookieSyncManager.Instance.StopSync ();
			}
			
			// Detaches from the services while paused, so their events do not update a hidden
			// activity.
			UnsubscribeToUpdates ();

			if (_fCampMapFragment != null) {
				_fCampMapFragment.OnMapListUpdated -= MainActivity_OnMapListUpdated;
			}
		}

		protected override void FinishedInitializing ()
		{
			// Starts both services, then subscribes; SubscribeToUpdates reads ContentUpdating to
			// set the indicator's first state.
			App.Current.LocationService.StartUpdating ();
			App.Current.ContentUpdateService.StartUpdating ();
			SubscribeToUpdates ();
		}

		/// <summary>
		/// Subscribes to location updates
		/// </summary>
		protected void SubscribeToUpdates ()
		{
			// The lock makes the flag check and the later flag set one step, so two callers cannot
			// both attach handlers.
			lock (_oLocker) {
				if (_bSubscribed) {
					return;
				}

				if (App.Current.IsInitialized) {

					// Hide progress bar if we are not currently updating
					if (App.Current.ContentUpdateService.ContentUpdating) {

						// Show progress ring when content update begins
						SetSupportProgressBarIndeterminateVisibility (true);
					} else {

						// Hide progress ring if update already complete
						SetSupportProgressBarIndeterminateVisibility (false);
					}
				}

				// The location handler does nothing but is still attached and later removed like
				// the others.
				_ueaLocationSerivceUpdateHandler = (s, args) => {
				};

				// Service events may be raised off the UI thread, so the indicator is changed
				// through RunOnUiThread.
				_ueaContentUpdateServiceStartedHandler = (s, args) => {
					this.RunOnUiThread (() => {
						SetSupportProgressBarIndeterminateVisibility (true);
					});
				};

				_ueaContentUpdateServiceUpdateHandler = (s, args) => {
					this.RunOnUiThread (() => {
						SetSupportProgressBarIndeterminateVisibility (false);
					});
				};

				App.Current.LocationService.Updated += _ueaLocationSerivceUpdateHandler;
				App.Current.ContentUpdateService.EndUpdate += _ueaContentUpdateServiceUpdateHandler;
				App.Current.ContentUpdateService.BeginUpdate += _ueaContentUpdateServiceStartedHandler;
				// Set only after all three handlers are attached.
				_bSubscribed = true;
			}
		}

		/// <summary>
		/// Unsubscribes from location updates
		/// </summary>
		protected void UnsubscribeToUpdates ()
		{
			// Each service is null-checked before handlers are removed, and removal happens only
			// when a subscription was made.
			if (App.Current.LocationService != null) {
				if (_bSubscribed) {
					App.Current.LocationService.Updated -= _ueaLocationSerivceUpdateHandler;
				}
			}
			
			if (App.Current.ContentUpdateService != null) {
				if (_bSubscribed) {
					App.Current.ContentUpdateService.EndUpdate -= _ueaContentUpdateServiceUpdateHandler;
					App.Current.ContentUpdateService.BeginUpdate -= _ueaContentUpdateServiceStartedHandler;
				}
			}

			// The flag is cleared even when a service is null, so the next SubscribeToUpdates call
			// attaches fresh handlers.
			_bSubscribed = false;
		}

		/// <summary>
		/// Search Click Event
		/// </summary>
		/// <returns>True | False</returns>
		public override bool OnSearchRequested ()
		{
			// Launch Search Fragment (skipping Nearby)
			var fF1 = new CampListFragment ();
			// Opens the Find list directly whatever screen is showing; returning true marks the
			// search request as handled.
			Bundle bFragmentArgs = new Bundle ();
			bFragmentArgs.PutString ("ListType", CampListFragment.ListTypes.Find.ToString ());
			fF1.Arguments = bFragmentArgs;
			LoadFragment (fF1);

			return true;
		}

		public override bool OnKeyDown (Keycode kKeycode, KeyEvent keKeyEvent)
		{
			// MENU PRESS
			if (kKeycode == Keycode.Menu && _dlDrawerLayout != null) {
				// The hardware Menu key toggles the drawer when the drawer exists and consumes the
				// key; all other keys go to the base class.
				if (_dlDrawerLayout.IsDrawerOpen (_lmMenuList)) {
					_dlDrawerLayout.CloseDrawer (_lmMenuList);
				} else {
					_dlDrawerLayout.OpenDrawer (_lmMenuList);
				}
				
				return true;
			} else {
				return base.OnKeyDown (kKeycode, keKeyEvent);
			}
		}
		#endregion
	}
}
