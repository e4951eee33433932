/*
 * Marks the preferences view model as already shown whenever this page appears, then logs a
 * page-load analytics event tagged with the logged-in user's id.
 */
using System;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardPreferencesPage : ContentPage
    {
        private PreferencesViewModel _preferencesViewModel;

        protected override async void OnAppearing()
        {
            _preferencesViewModel._firstAppear = false;

            // The runtime type name gives "startup_WizardPreferencesPage" here.
            var page = "startup_" + GetType().Name;
            // A null user id becomes an empty string, and the remaining code may run off the UI
            // thread.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false) ?? "";
            AnalyticsHelper.AddPageLoadEvent(page, null, userId);
        }

    }
}
