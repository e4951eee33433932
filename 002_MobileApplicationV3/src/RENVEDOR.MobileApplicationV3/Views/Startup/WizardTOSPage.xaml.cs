/*
 * Handles the startup terms-of-service page. On appearing it logs a page-load event, for example
 * "startup_WizardTOSPage", with the logged-in user ID. Agreeing stores the agreement and then
 * pushes the preferences page.
 */
using System;
using Renvedor.MobileApplicationV3.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardTOSPage : ContentPage
    {
        public WizardTOSPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            var pageName = "startup_" + GetType().Name;
            var loggedInUserID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A null user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(pageName, null, loggedInUserID ?? "");
        }

        private async void OnAgreeClicked(object sender, EventArgs e)
        {
            // Awaited first, so the agreement is saved before navigation.
            await RenvedorApp.Current.Preferences.TOSAgreement(true);
            await Navigation.PushAsync(new WizardPreferencesPage());
        }
    }
}
