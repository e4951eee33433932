/*
 * Shows the user's stored preferences and records a page view. The constructor sets up the view
 * model as the binding context. Each time the page appears, OnAppearing reads the stored settings
 * into the view model's toggles and label, then logs an analytics event.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage : ContentPage
    {
        private PreferencesViewModel _preferencesViewModel;
        private ContentProfile contentProfile;
        public event EventHandler<UpdatingEventArgs> EndUpdate = delegate { };

        public PreferencesPage()
        {
            // The profile is read once here, so later appearances show the revision and date
            // captured when the page was built.
            contentProfile = RenvedorApp.Current.GetContentProfile();
            _preferencesViewModel = new PreferencesViewModel();
            BindingContext = _preferencesViewModel;
            // The binding context is set before the XAML loads, so its bindings resolve against
            // this view model.
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Setting the flag just before the check makes the block run on every appearance.
            _preferencesViewModel._firstAppear = true;

            if (_preferencesViewModel._firstAppear)
            {
                _preferencesViewModel.IsShareLocationToggled = await RenvedorApp.Current.Preferences.LocationUsageEnabled();

                var pushNotificationsOn = await RenvedorApp.Current.Preferences.ReceivePushNotifications();
                _preferencesViewModel.IsPushNotificationToggled = pushNotificationsOn;
                _preferencesViewModel.IsWifiOnlyToggled = await RenvedorApp.Current.Preferences.WifiOnlyUpdates();
                _preferencesViewModel.IsDistanceToggled = await RenvedorApp.Current.Preferences.UseKilometersForDistance();
                _preferencesViewModel.IsTemperatureUnitToggled = await RenvedorApp.Current.Preferences.UseCelsiusForTemperature();
                // The short date follows the device's current culture.
                _preferencesViewModel.UpdateLabelText = "Updated: " + contentProfile.DateLastUpdated.ToShortDateString() + " (" + contentProfile.Revision + ")";

                _preferencesViewModel._firstAppear = false;
            }

            var pageNameAnalytics = "preferences_" + GetType().Name;
            // Without ConfigureAwait(false), the logging call below could continue off the UI
            // thread, which is harmless only because no UI work follows.
            var loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(pageNameAnalytics, null, loggedInUserId ?? "");
        }
    }
}
