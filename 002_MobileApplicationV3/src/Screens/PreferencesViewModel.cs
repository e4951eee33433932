/*
 * View model for a preferences screen that backs a set of toggle switches, a content-update button
 * and two navigation commands. Each toggle reports a string key through ToggleCommandAsync, and
 * Toggled routes that key either to a direct preference write or to the location and
 * push-notification permission flows. Those flows can set the bound toggle back to false when
 * permission is refused, which raises PropertyChanged so the switch flips back. While _firstAppear
 * is true, toggle events are ignored, and nothing in this class clears it. UpdateCommandAsync
 * compares the server content revision with the local one, downloads newer content, refreshes
 * notifications and always restores the button and label in its finally block.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views;
using Renvedor.MobileApplicationV3.Views.Preferences;
using Plugin.FirebasePushNotification;
using Plugin.FirebaseCrashlytics;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{


    public class PreferencesViewModel : BaseViewModel
    {
        public PreferencesViewModel()
        {
            // Starts true, so that setting the toggle properties while the screen loads does not
            // write any preferences through Toggled.
            _firstAppear = true;
            ToggleCommandAsync = new AsyncCommand<string>(Toggled);
            // With allowsMultipleExecutions false, a second tap while an update is still running
            // does not start another update; the update also hides its button while it works.
            UpdateCommandAsync = new AsyncCommand(() => UpdateCampgroundXMLData(), allowsMultipleExecutions: false);
            ManageNotificationsCommand = new Command(() => ManageNotifications());
            WizardContinueCommand = new Command(() => ContinueToAccountLogin());
        }

        /// <summary>
        /// Stores the wizard-completed flag before pushing the add-account page, so the flag is
        /// already saved when that page appears. This relies on MainPage being a FlyoutPage;
        /// otherwise the as-cast gives null.
        /// </summary>
        private void ContinueToAccountLogin()
        {
            // Navigation runs on the main thread because it changes the UI.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await RenvedorApp.Current.Preferences.WizardCompleted(true);
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new WizardAddAccountPage());
            });

        }

        /// <summary>
        /// Pushes the notifications page onto the Detail stack of the FlyoutPage, using the same
        /// main-thread pattern and the same FlyoutPage precondition as ContinueToAccountLogin.
        /// </summary>
        private void ManageNotifications()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
              await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new NotificationsPage());
            });

        }




        /// <summary>
        /// Runs the content update in steps: check the connection, read the server revision,
        /// download only if it is newer, refresh notifications if any campgrounds changed, then
        /// re-read the profile and report the result. Every path that gets past the connection
        /// check ends in the finally block.
        /// </summary>
        private async Task UpdateCampgroundXMLData()
                {
                    var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                    var contentProfile = RenvedorApp.Current.GetContentProfile();
                    

                    // Without a connection the method returns before the try block, so the button
                    // is never hidden and the label is not rewritten.
                    if (!deviceProfile.HasConnection)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            var appMessage = RenvedorApp.Current.MessageManager;
                            appMessage.ShortAlert(AppResources._internet_connection_required);
                        });
                        return;
                    }

                    // Hidden for the rest of the update; the finally block makes it visible again
                    // even when an exception occurs.
                    this.IsUpdateBtnVisible = false;

                    var contentBLL = new ContentBLL(deviceProfile, contentProfile);
                    var notificationBLL = new NotificationsBLL(deviceProfile, contentProfile);

                    // 1. Get the Revision from the Webservice
                    try
                    {
                        // A null or zero revision counts as a failed lookup and goes to the error
                        // alert in the else branch below.
                        long? serverRevision = await contentBLL.GetCurrentRevision();
                        if (serverRevision != null && serverRevision.Value != 0)
                        {
                            // 2. Check if Revision is the same, if so then no need to call webservice for updated XML data
                            if (contentProfile.Revision == serverRevision.Value)
                            {
                                // Equal revisions mean nothing is downloaded. If the server
                                // revision is lower than the local one (for example local 12,
                                // server 10), neither branch runs, no alert is shown, and only the
                                // finally block updates the UI.
                                RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Content_Up_To_Date);

                            }
                            // 3. Call the web serivce for the updated version only if there is a new revision
                            else if (serverRevision.Value > contentProfile.Revision)
                            {
                                // Content is downloaded only when the server revision is strictly
                                // greater than the local one.
                                ContentUpdateResults updateResults = await contentBLL.UpdateContent(new ContentUpdaterFactory(deviceProfile, contentProfile), true);

                                // Notifications are refreshed only when the results report updated
                                // content and list at least one changed campground. A null result
                                // skips this step.
                                if (updateResults != null && updateResults.ContentUpdated && updateResults.CampgroundsUpdated != null && updateResults.CampgroundsUpdated.Count > 0)
                                {
                                    // Step 4. Update Notifications
                                    await notificationBLL.UpdateNotificationsAsync(new NotificationUpdaterFactory(contentProfile, deviceProfile, updateResults));
                                }

                                // Step 5. Reset Content Profile and Reflect in UI
                                contentProfile = RenvedorApp.Current.GetContentProfile();
                                // The local contentProfile was re-read just before this line, so
                                // the saved preferences and the finally label show the new
                                // revision and date, not the ones read at the start.
                                RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);

                                 // Only a non-empty ErrorMessage leads to the error alert. A null
                                 // updateResults makes the ?. expression null, IsNullOrEmpty
                                 // returns true, and the "updated" alert is shown.
                                 if (!string.IsNullOrEmpty(updateResults?.ErrorMessage))
                                 {
                                    RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Content_Error_Updating);
                                 }
                                 else
                                 {
                                    RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Content_Updated);
                                 }

                            }
                        }
                        else
                        {
                            RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Content_Error_Updating);
                        }



                    }
                    catch (Exception ex)
                    {
                        // The exception is recorded with Crashlytics. The user alert is posted to
                        // the main thread because this handler runs after awaits.
                        CrossFirebaseCrashlytics.Current.RecordException(ex);
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Content_Error_Updating);
                        });
                    }
                    finally
                    {
                        IsUpdateBtnVisible = true;
                        // Builds a label such as "Updated: " + short date + " (42)" for revision
                        // 42, with the date in the current culture's short format. If the update
                        // failed before the profile was re-read, the label shows the profile read
                        // at the start.
                        UpdateLabelText = "Updated: " + contentProfile.DateLastUpdated.ToShortDateString() + " (" + contentProfile.Revision + ")";
                    }
           }
    



        /// <summary>
        /// Routes a toggle key to its handler. Each case passes the current value of the bound
        /// property, so that property has to hold the switch's new state by the time the command
        /// runs. Unknown keys fall to default and do nothing; the position of default among the
        /// cases does not matter in a C# switch.
        /// </summary>
        private async Task Toggled(string x)
        {
            if (!_firstAppear)
            {


                switch (x)
                {
                    case "wifi":
                        await RenvedorApp.Current.Preferences.WifiOnlyUpdates(IsWifiOnlyToggled);
                        break;

                    case "location":
                        await LocationToggled();
                        break;

                    case "notifications":
                        await PushNotificationsToggled();
                        break;

                    case "distanceUnits":
                        await RenvedorApp.Current.Preferences.UseKilometersForDistance(IsDistanceToggled);
                        break;

                    case "temperatureUnits":
                        await RenvedorApp.Current.Preferences.UseCelsiusForTemperature(IsTemperatureUnitToggled);
                        break;
                    default:
                        break;
                    case "favorites":
                        // One favorites toggle drives two stored preferences, event updates and
                        // hot-deal updates, both set to the same value.
                        await RenvedorApp.Current.Preferences.ReceiveFavoriteEventUpdates(IsFavoritesToggled);
                        await RenvedorApp.Current.Preferences.ReceiveFavoriteHotDealUpdates(IsFavoritesToggled);
                        break;

                    case "alerts":
                        await RenvedorApp.Current.Preferences.ReceiveEmergencyAlerts(IsAlertsToggled);
                        break;

                }
            }

        }

        /// <summary>
        /// When the toggle is turned on there are three outcomes: ask for permission once, register
        /// if already allowed, or show an alert and reset the toggle. When it is turned off, the
        /// device is unregistered through PushNotificationsBLL.
        /// </summary>
        private async Task PushNotificationsToggled()
        {
            if (IsPushNotificationToggled)
            {
                // Reads the system notification permission and whether the OS prompt was already
                // shown. Together these choose the branch below.
                var notificaitonsAllowed = await DependencyService.Get<INotificationManager>().IsNotificationsAllowed();
                var hasShownPrompt = await RenvedorApp.Current.Preferences.HasShownIosOSPrompt();
                // The system prompt is requested only if notifications are not allowed and the
                // prompt was never shown. Afterwards both prompt flags are stored whatever the
                // answer, so this branch is not entered again.
                if (!notificaitonsAllowed && !hasShownPrompt)
                {

                    bool permissionAccepted = await DependencyService.Get<INotificationManager>().RequestNotificationPermissionAsync();
                    if (permissionAccepted)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // In order for this to work for iOS we have to unregister first then register
                            // if you just register (when we reinstall the app for example), then it doesn't work
                            CrossFirebasePushNotification.Current.UnregisterForPushNotifications();

                        }
                        // Registration happens on every platform once permission is accepted; only
                        // iOS unregisters first.
                        CrossFirebasePushNotification.Current.RegisterForPushNotifications();

                    }
                    else
                    {
                        // A refused request sets the switch back to off and shows the
                        // enable-notifications alert on the main thread.
                        IsPushNotificationToggled = false;
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.Preferences_Push_Notifications_Enable_Title, AppResources.Preferences_Push_Notifications_Enable_Message, AppResources._close);
                        });
                    }

                    await RenvedorApp.Current.Preferences.HasShownIosOSPrompt(true);
                    await RenvedorApp.Current.Preferences.HasShownPushNotificationPrompt(true);

                }
                else if (notificaitonsAllowed)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // In order for this to work for iOS we have to unregister first then register
                        // if you just register (when we reinstall the app for example), then it doesn't work
                        CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
                    }
                    // Permission is already granted, so the device registers without prompting,
                    // using the same iOS unregister-first order.
                    CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                }
                else
                {
                    // Here notifications are not allowed and the prompt was already shown, so the
                    // prompt is not asked for again; the toggle is reset and the alert is shown
                    // instead.
                    IsPushNotificationToggled = false;
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Preferences_Push_Notifications_Enable_Title, AppResources.Preferences_Push_Notifications_Enable_Message, AppResources._close);
                    });
                }
            }
            else
            {
                // Turning the toggle off reads fresh device and content profiles and unregisters
                // through PushNotificationsBLL; the Firebase plugin's Unregister call is not made
                // on this path.
                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                var contentProfile = RenvedorApp.Current.GetContentProfile();
                var pnBLL = new PushNotificationsBLL(deviceProfile, contentProfile);
                await pnBLL.UnregisterForPushNotifications();
            }
        }

        /// <summary>
        /// Turning the toggle off only stores false. Turning it on takes one of two paths,
        /// depending on whether the OS location prompt has been shown before; each path stores the
        /// enabled flag and updates the location if permission is granted, and resets the toggle
        /// otherwise.
        /// </summary>
        private async Task LocationToggled()
        {
            if (IsShareLocationToggled)
            {
                try
                {
                    var hasShownLocationUsagePrompt = await RenvedorApp.Current.Preferences.HasShownOSLocationEnablePrompt();

                    if (!hasShownLocationUsagePrompt)
                    {
                        // First-time path: the system is asked for when-in-use location
                        // permission.
                        PermissionStatus locationAccepted = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                        if (locationAccepted == PermissionStatus.Granted)
                        {
                            // Granted: the enabled flag is stored before the location update so
                            // that the update runs with location usage already on.
                            await RenvedorApp.Current.Preferences.LocationUsageEnabled(true);
                            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                            var contentProfile = RenvedorApp.Current.GetContentProfile();
                            await RenvedorApp.Current.AttemptToUpdateLocationAsync(deviceProfile, contentProfile, true);
                        }
                        else if (locationAccepted == PermissionStatus.Denied)
                        {
                            // Show popup with instructions on how to turn this back on for the future
                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.DisplayAlert(AppResources.Preferences_Location_Enable_Title, AppResources.Preferences_Location_Enable_Message_Future, AppResources._ok);
                                });
                            }
                            // Denied is the only result in this path that stores the prompt-shown
                            // flag. Granted and other statuses leave it false, so a later enable
                            // comes back through this first-time path.
                            IsShareLocationToggled = false;
                            await RenvedorApp.Current.Preferences.HasShownOSLocationEnablePrompt(true);

                        }
                        else
                        {
                            // Any other status (neither Granted nor Denied) gets a second check:
                            // iOS only reads the status again, while other platforms request
                            // permission again.
                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {

                                locationAccepted = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                            }
                            else
                            {


                                locationAccepted = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                            }

                            if (locationAccepted == PermissionStatus.Granted)
                            {
                                await RenvedorApp.Current.Preferences.LocationUsageEnabled(true);
                                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                                var contentProfile = RenvedorApp.Current.GetContentProfile();
                                await RenvedorApp.Current.AttemptToUpdateLocationAsync(deviceProfile, contentProfile, true);
                            }
                            else if (locationAccepted == PermissionStatus.Denied)
                            {
                                // Show popup with instructions on how to turn this back on for the future
                                if (DeviceInfo.Platform == DevicePlatform.iOS)
                                {
                                    MainThread.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.DisplayAlert(AppResources.Preferences_Location_Enable_Title, AppResources.Preferences_Location_Enable_Message, AppResources._ok);
                                    });
                                }

                                // On this second check a Denied result resets the toggle but does
                                // not store the prompt-shown flag. Any status other than Granted
                                // or Denied leaves the toggle on.
                                IsShareLocationToggled = false;


                            }

                        }

                        // The time of the prompt is stored for every outcome of the first-time
                        // path.
                        await RenvedorApp.Current.Preferences.DateLastShownGPSTrackingPrompt(DateTime.Now);
                    }
                    else
                    {
                        // Repeat path: the status is checked first. Only non-iOS platforms request
                        // again when it is not granted, so on iOS any status other than Granted
                        // leads straight to the alert.
                        PermissionStatus locationStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                        if (locationStatus != PermissionStatus.Granted && DeviceInfo.Platform != DevicePlatform.iOS)
                        {
                            locationStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                        }

                        if (locationStatus == PermissionStatus.Granted)
                        {
                            await RenvedorApp.Current.Preferences.LocationUsageEnabled(true);
                            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                            var contentProfile = RenvedorApp.Current.GetContentProfile();
                            await RenvedorApp.Current.AttemptToUpdateLocationAsync(deviceProfile, contentProfile, true);
                        }
                        else
                        {
                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.DisplayAlert(AppResources.Preferences_Location_Enable_Title, AppResources.Preferences_Location_Enable_Message, AppResources._ok);
                                });
                            }
                            // Any status other than Granted resets the toggle here, including
                            // statuses other than Denied.
                            IsShareLocationToggled = false;
                        }
                    }
                }
                catch (FeatureNotSupportedException)
                {
                    // Feature not supported on device
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Location_Feature_Exception_Message);
                    });
                }
                catch (PermissionException)
                {
                    // Permissions not granted
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Location_Permissions_Exception_Message);
                    });
                }
                catch (Exception ex)
                {
                    // Other error has occurred.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Preferences_Location_Exception_Message);
                    });
                }
            }
            else
            {
                await RenvedorApp.Current.Preferences.LocationUsageEnabled(false);
            }
        }

        /// <summary>
        /// Bound to the manage-notifications button; it opens the notifications page.
        /// </summary>
        public ICommand ManageNotificationsCommand
        {
            get;
        }

        public ICommand WizardContinueCommand
        {
            get;
        }

        /// <summary>
        /// The string parameter is the key that Toggled dispatches on, such as "wifi" or "alerts".
        /// </summary>
        public IAsyncCommand<string> ToggleCommandAsync { get; }

        public IAsyncCommand UpdateCommandAsync { get; }

        /// <summary>
        /// Public so that code outside this class can end the loading phase; Toggled does nothing
        /// while it is true.
        /// </summary>
        public bool _firstAppear;
        private bool _isAlertsToggled;
        private bool _isFavoritesToggled;
        private string _updateLabelText;
        /// <summary>
        /// Starts true so the update button is visible before any update runs.
        /// </summary>
        private bool _isUpdateBtnVisible = true;
        private bool _isManageNotificationBtnVisible;
        private bool _isWifiOnlyToggled;
        private bool _IsShareLocationToggled;
        private bool _isPushNotificationToggled;
        private bool _isDistanceToggled;
        private bool _isTemperatureUnitToggled;



        /// <summary>
        /// Every bindable property follows this pattern: PropertyChanged is raised only when the
        /// value actually changes, so setting a toggle to false when it is already false raises
        /// nothing.
        /// </summary>
        public bool IsAlertsToggled
        {
            get { return _isAlertsToggled; }
            set
            {
                if (_isAlertsToggled != value)
                {
                    _isAlertsToggled = value;
                    OnPropertyChanged(nameof(IsAlertsToggled));
                }
            }
        }

        public bool IsFavoritesToggled
        {
            get { return _isFavoritesToggled; }
            set
            {
                if (_isFavoritesToggled != value)
                {
                    _isFavoritesToggled = value;
                    OnPropertyChanged(nameof(IsFavoritesToggled));
                }
            }
        }

        /// <summary>
        /// Written only by the finally block of the content update.
        /// </summary>
        public string UpdateLabelText
        {
            get { return _updateLabelText; }
            set
            {
                if (_updateLabelText != value)
                {
                    _updateLabelText = value;
                    OnPropertyChanged(nameof(UpdateLabelText));
                }
            }
        }

        /// <summary>
        /// Turned off at the start of an update and back on in its finally block.
        /// </summary>
        public bool IsUpdateBtnVisible
        {
            get { return _isUpdateBtnVisible; }
            set
            {
                if (_isUpdateBtnVisible != value)
                {
                    _isUpdateBtnVisible = value;
                    OnPropertyChanged(nameof(IsUpdateBtnVisible));
                }
            }
        }

        public bool IsManageNotificationBtnVisible
        {
            get { return _isManageNotificationBtnVisible; }
            set
            {
                if (_isManageNotificationBtnVisible != value)
                {
                    _isManageNotificationBtnVisible = value;
                    OnPropertyChanged(nameof(IsManageNotificationBtnVisible));
                }
            }
        }

        /// <summary>
        /// Passed to WifiOnlyUpdates when the "wifi" key arrives.
        /// </summary>
        public bool IsWifiOnlyToggled
        {
            get { return _isWifiOnlyToggled; }
            set
            {
                if (_isWifiOnlyToggled != value)
                {
                    _isWifiOnlyToggled = value;
                    OnPropertyChanged(nameof(IsWifiOnlyToggled));
                }
            }
        }

        /// <summary>
        /// Reset to false by LocationToggled when permission is not obtained, which flips the
        /// switch back through the change notification.
        /// </summary>
        public bool IsShareLocationToggled
        {
            get { return _IsShareLocationToggled; }
            set
            {
                if (_IsShareLocationToggled != value)
                {
                    _IsShareLocationToggled = value;
                    OnPropertyChanged(nameof(IsShareLocationToggled));
                }
            }
        }

        /// <summary>
        /// Reset to false by PushNotificationsToggled when notifications are refused or not
        /// allowed.
        /// </summary>
        public bool IsPushNotificationToggled
        {
            get { return _isPushNotificationToggled; }
            set
            {
                if (_isPushNotificationToggled != value)
                {
                    _isPushNotificationToggled = value;
                    OnPropertyChanged(nameof(IsPushNotificationToggled));
                }
            }
        }

        /// <summary>
        /// true is passed to UseKilometersForDistance for the "distanceUnits" key.
        /// </summary>
        public bool IsDistanceToggled
        {
            get { return _isDistanceToggled; }
            set
            {
                if (_isDistanceToggled != value)
                {
                    _isDistanceToggled = value;
                    OnPropertyChanged(nameof(IsDistanceToggled));
                }
            }
        }

        /// <summary>
        /// true is passed to UseCelsiusForTemperature for the "temperatureUnits" key.
        /// </summary>
        public bool IsTemperatureUnitToggled
        {
            get { return _isTemperatureUnitToggled; }
            set
            {
                if (_isTemperatureUnitToggled != value)
                {
                    _isTemperatureUnitToggled = value;
                    OnPropertyChanged(nameof(IsTemperatureUnitToggled));
                }
            }
        }

    }


}
