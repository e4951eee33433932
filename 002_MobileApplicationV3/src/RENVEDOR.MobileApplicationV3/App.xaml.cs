/*
 * Builds the root page, subscribes to Firebase push notification events and, on iOS, starts
 * periodic background update services when the app resumes. Token refreshes and received
 * notifications each build a fresh PushNotificationsBLL from RenvedorApp.Current's device and
 * content profiles. A received notification is handled first, and then the navigation switches to
 * the notification list on the main thread. DoBack reports whether the flyout shell still has
 * something to go back from.
 */
using System;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.Views.Default;
using Matcha.BackgroundService;
using Plugin.FirebaseCrashlytics;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            Sharpnado.Tabs.Initializer.Initialize(false, false);

            // The notification handler later casts MainPage to FlyoutPage and its Detail to
            // NavigationPage, so the root set here must keep that shape.
            MainPage = new MainPage();

            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
            {
                try
                {
                    ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
                    PushNotificationsBLL pushNotificationsBLL = new PushNotificationsBLL(RenvedorApp.Current.GetDeviceProfile(), contentProfile);
                    // Any failure while registering the refreshed token is swallowed without
                    // logging.
                    await pushNotificationsBLL.RegisterForPushNotifications(p.Token);
                }
                catch (Exception)
                {}
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) =>
            {
                try
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Initialization runs only when Current is non-null and IsInitialized is
                        // false; if Current is null, the lifted negation yields null, the
                        // comparison is false, and the step is skipped.
                        if (!RenvedorApp.Current?.IsInitialized == true)
                        {
                            await RenvedorApp.Current.InitializeApplication();
                        }
                    }

                    ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
                    PushNotificationsBLL pushNotificationsBLL = new PushNotificationsBLL(RenvedorApp.Current.GetDeviceProfile(), contentProfile);
                    // ConfigureAwait(false) lets the rest run off the UI thread, which is why the
                    // page changes below are marshalled through BeginInvokeOnMainThread.
                    await pushNotificationsBLL.HandleNotificationAsync(p.Data, true).ConfigureAwait(false);

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var currentPage = (Application.Current.MainPage as FlyoutPage).Detail as NavigationPage;

                        // If the user is already on the notification list or detail, navigation is
                        // left alone; otherwise Detail is replaced with a new stack rooted at
                        // HomeTabbedPage, and NotificationPage is pushed so that going back lands
                        // on home.
                        if (currentPage.CurrentPage is NotificationPage ||
                            currentPage.CurrentPage is NotificationDetailPage)
                        {
                            return;
                        }

                        (Application.Current.MainPage as FlyoutPage).Detail = new NavigationPage(new HomeTabbedPage());
                        await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new NotificationPage());
                    });
                }
                catch (Exception ex)
                {
                    // Errors are logged to Crashlytics so the async event handler does not throw
                    // into the plugin.
                    CrossFirebaseCrashlytics.Current.RecordException(ex);
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {

            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {

            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {

            };
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            VersionTracking.Track();
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override async void OnResume()
        {
            // Background services start only on iOS and only after the first run is complete,
            // checked on every resume.
            if (await RenvedorApp.Current.IsFirstRunComplete() && Device.RuntimePlatform == Device.iOS)
            {
                StartBackgroundService();
            }
            // Handle when your app resumes
        }

        private static void StartBackgroundService()
        {
            // Each service is registered through a factory; the account service gets half the
            // interval of the other two (180 against 360).
            BackgroundAggregatorService.Add(() => { return new ContentUpdateService(360); });
            BackgroundAggregatorService.Add(() => { return new PushNotificationsUpdateService(360); });
            BackgroundAggregatorService.Add(() => { return new AccountUpdateService(180); });
            BackgroundAggregatorService.StartBackgroundService();
        }

        public bool DoBack
        {
            get
            {
                // Returns true when the detail stack is deeper than its root or the flyout is
                // open. For example, a stack count of 2 gives true, while a count of 1 with the
                // menu closed gives false. It also returns true when MainPage is not a FlyoutPage.
                var master = Application.Current.MainPage as FlyoutPage;

                if (master != null)
                {
                    if (master.Detail.Navigation.NavigationStack.Count > 1 || master.IsPresented)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
