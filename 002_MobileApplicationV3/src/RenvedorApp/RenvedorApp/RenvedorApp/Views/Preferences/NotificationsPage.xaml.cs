/*
 * Shows the user's notification settings page. On the first appearance it asks the push
 * notification service for the device's preferences and loads the campground for each one whose
 * subscription type is not None. It wraps those campgrounds as view models sorted by name and
 * binds them to the subscribed-campground stack, then reads four toggle settings from app
 * preferences. The view model's _firstAppearance flag keeps this loading from repeating on later
 * appearances. Every appearance logs a page load analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Models.Factories;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    using Campground = Renvedor.MobileApplicationV3.Models.Campground;

    public partial class NotificationsPage : ContentPage
    {
        private CampgroundsBLL campgroundsBLL;
        private NotificationSettingsViewModel _notificationSettingsViewModel;

        public NotificationsPage()
        {
            // The view model is bound before the XAML loads, and it holds the _firstAppearance
            // flag that OnAppearing checks.
            _notificationSettingsViewModel = new NotificationSettingsViewModel();
            BindingContext = _notificationSettingsViewModel;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            if (_notificationSettingsViewModel._firstAppearance)
            {
                var subscribedCampgrounds = await GetUserSubscriptions(_notificationSettingsViewModel.contentProfile, _notificationSettingsViewModel.deviceProfile);
                // Items are appended to the view model's existing SubscribedCampgrounds
                // collection, and that same collection is then set as the stack's item source.
                foreach (var subscribedCampground in subscribedCampgrounds)
                {
                    _notificationSettingsViewModel.SubscribedCampgrounds.Add(subscribedCampground);
                }

                BindableLayout.SetItemsSource(SubScribedCampgroundStack, _notificationSettingsViewModel.SubscribedCampgrounds);
                _notificationSettingsViewModel.IsNationalPushNotificationsToggled = await RenvedorApp.Current.Preferences.ReceiveNationalPushNotifications();
                _notificationSettingsViewModel.IsFavoritesEventsToggled = await RenvedorApp.Current.Preferences.ReceiveFavoriteEventUpdates();
                _notificationSettingsViewModel.IsFavoritiesHotDealsToggled = await RenvedorApp.Current.Preferences.ReceiveFavoriteHotDealUpdates();
                _notificationSettingsViewModel.IsEmergencyAlertToggled = await RenvedorApp.Current.Preferences.ReceiveEmergencyAlerts();
                // Cleared only after the list and all four toggles are set.
                _notificationSettingsViewModel._firstAppearance = false;
            }

            //Analytics
            string eventName = "preferences_" + GetType().Name;
            // ConfigureAwait(false) means the rest of this method may run off the UI thread, and
            // only analytics work follows.
            string userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A null user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(eventName, null, userId ?? $"");
        } // OnAppearing()

        /// <summary>
        /// Campgrounds are fetched one at a time, in the order the preferences arrive.
        /// </summary>
        async Task<List<SubscribedCampgroundViewModel>> GetUserSubscriptions(
            ContentProfile contentProfile, DeviceProfile deviceProfile)
        {
            campgroundsBLL = new CampgroundsBLL(contentProfile);

            List<SubscribedCampgroundViewModel> results = new List<SubscribedCampgroundViewModel>();

            PushNotificationsBLL pushNotificationsBLL = new PushNotificationsBLL(deviceProfile, contentProfile);
            Models.Rest.GetNotificationPreferencesResponse responses = await pushNotificationsBLL.GetNotificationPreferencesAsync();

            List<Campground> campgroundList = new List<Campground>();

            // A null response or one with Success false gives an empty list. Null preferences,
            // None subscriptions and campgrounds that come back null are also skipped.
            if (responses?.Success == true)
            {
                foreach (NotificationPreference preference in responses.NotificationPreferences)
                {
                    if (preference != null && preference.SubscriptionType != PushNotificationsBLL.SubscriptionType.None)
                    {
                        Campground campground = await campgroundsBLL.GetCampgroundAsync(preference.CampgroundID, false);
                        if (campground != null)
                        {
                            campgroundList.Add(campground);
                        }
                    }
                }
            }

            // Computed once from the device profile and reused for every view model.
            var photoReqMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile);
            foreach (var campground in campgroundList)
            {
                results.Add(SubscribedCampgroundViewModelFactory.Construct(campground, photoReqMaxWidth));
            }

            // OrderBy is a stable sort, so campgrounds with equal names keep their fetch order.
            return results.OrderBy(o => o.Name).ToList();

        } // GetUserSubscriptions()
    }
}
