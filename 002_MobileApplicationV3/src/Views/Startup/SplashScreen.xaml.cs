/*
 * Shows the app version while the application initializes, then sends the user to the first page
 * they need. On appearing, the page subscribes to the app's Initialized event and then starts
 * initialization. The handler runs on the main thread. It opens the terms-of-service wizard or the
 * preferences wizard if either is unfinished; otherwise it handles queued notifications and swaps
 * the flyout detail to the home page.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Views.Default;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreen : ContentPage
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Subscribing before awaiting InitializeApplication ensures an Initialized event
            // raised during that call reaches this page.
            RenvedorApp.Current.Initialized += Current_Initialized;

            MainThread.BeginInvokeOnMainThread(() =>
            { 
                AppVersionLabel.Text = "v" + System.Convert.ToString(AppInfo.VersionString);
            });

            await RenvedorApp.Current.InitializeApplication();
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing stops navigation from running again if Initialized is raised after
            // this page has gone.
            RenvedorApp.Current.Initialized -= Current_Initialized;
        }

        private void Current_Initialized(object sender, System.EventArgs e)
        {
            InitializationComplete();
        }

        private void InitializationComplete()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The terms agreement is checked before the preferences wizard, so only a user who
                // has completed both reaches the home page.
                if (!await RenvedorApp.Current.Preferences.TOSAgreement())
                {
                    // The cast throws InvalidCastException if MainPage is not a FlyoutPage.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new WizardTOSPage());
                }
                else if (!await RenvedorApp.Current.Preferences.WizardCompleted())
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new WizardPreferencesPage());
                }
                else
                {
                    if (RenvedorApp.Current.NotificationsToProcess.Count > 0)
                    {
                        ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
                        DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                        PushNotificationsBLL pushNotificationBLL = new PushNotificationsBLL(deviceProfile, contentProfile);

                        foreach (var notification in RenvedorApp.Current.NotificationsToProcess)
                        {
                            // Notifications are awaited one at a time, in list order.
                            await pushNotificationBLL.HandleNotificationAsync(notification, false);
                        }
                        // Clearing after the loop keeps these notifications from being handled
                        // again on a later pass.
                        RenvedorApp.Current.NotificationsToProcess.Clear();
                    }

                    ((FlyoutPage)Application.Current.MainPage).Detail = new NavigationPage(new HomeTabbedPage());
                }
            });
        }
    }
}
