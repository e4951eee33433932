/*
 * Code-behind for the about section's terms-of-use page, whose bottom bar has tabs for terms,
 * privacy and device info. Each time the page appears, it highlights the terms tab, dims the other
 * two and logs a page-load analytics event tagged with the logged-in user. Tapping privacy or
 * device info pushes that page onto the navigation stack.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Renvedor.MobileApplicationV3.Helpers;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;


namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutTermsPage : ContentPage
    {
        #region XAML Beheaviour
        public AboutTermsPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            NavigationHelper.MakeBottomButtonActive(TermsOfUseLabel, TermsHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(PrivacyLabel, PrivacyHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(DeviceInfoLabel, DeviceInfoHighlightBar);

            // For this class the name is "default_AboutTermsPage".
            string sPageName = "default_" + this.GetType().Name;
            // ConfigureAwait(false) lets the rest of this method resume off the UI thread.
            string sUserID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(sPageName, null, sUserID ?? "");
        }
        #endregion

        #region Events

        private async void OnTermsButtonClicked(System.Object sender, System.EventArgs e)
        {
          
        }

        private async void OnPrivacyButtonClicked(System.Object sender, System.EventArgs e)
        {
            // Navigation is queued onto the UI thread before the push.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.PushAsync(new AboutPrivacyPage());

            });
        }
        private async void OnDeviceInfoButtonClicked(System.Object sender, System.EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.PushAsync(new Admin.DeviceInfoPage());

            });
        }

        #endregion
    }
}
