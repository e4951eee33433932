/*
 * Backs a notification settings screen with four bound toggles, a list of subscribed campgrounds
 * and two commands. A toggle change reaches ToggledCommand, which saves the matching preference
 * once _firstAppearance is false. For the national toggle it also subscribes to or unsubscribes
 * from a push topic. DeleteSubscribedCommand confirms with the user, sets the campground's server
 * preference to None, deletes it locally and drops it from the list. Any change to that list
 * re-raises the two empty-state properties so the bound message updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class NotificationSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Adding or removing items here fires SubscribedCampgrounds_CollectionChanged, which
        /// refreshes the empty-state properties.
        /// </summary>
        public ObservableCollection<SubscribedCampgroundViewModel> SubscribedCampgrounds;

        CampgroundsBLL campgroundsBLL;
        public DeviceProfile deviceProfile;
        public ContentProfile contentProfile;

        /// <summary>
        /// While true, NotificationsSettingsToggled saves nothing. It starts true, and nothing in
        /// this class sets it to false.
        /// </summary>
        public bool _firstAppearance;

        public NotificationSettingsViewModel()
        {
            _firstAppearance = true;

            SubscribedCampgrounds = new ObservableCollection<SubscribedCampgroundViewModel>();
            SubscribedCampgrounds.CollectionChanged += SubscribedCampgrounds_CollectionChanged;
            // The campground bound to the swiped or tapped item arrives as the command parameter
            // and is passed on unchanged.
            DeleteSubscribedCommand = new AsyncCommand<SubscribedCampgroundViewModel>(campground => RemoveCampgroundSubscription(campground));
            ToggledCommand = new AsyncCommand<string>(NotificationsSettingsToggled);

            // Both profiles are read once here. Later calls see these same references, including
            // the HasConnection checks.
            contentProfile = RenvedorApp.Current.GetContentProfile();
            deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            campgroundsBLL = new CampgroundsBLL(contentProfile);
        }

        /// <summary>
        /// Both properties depend only on SubscribedCampgrounds.Count and the connection state, so
        /// each list change must re-raise both.
        /// </summary>
        private void SubscribedCampgrounds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsCampgroundSubscriptionErrorVisible));
            OnPropertyChanged(nameof(CampgroundSubscriptionErrorMessage));
        }

        /// <summary>
        /// settingType selects which preference to save, and any other string falls through the
        /// switch with no effect. The value saved is the property's current value, so the bound
        /// toggle must already have updated its property when the command runs.
        /// </summary>
        private async Task NotificationsSettingsToggled(string settingType)
        {
            if (!_firstAppearance)
            {
                switch (settingType)
                {
                    case "national":
                        // The preference is awaited before the topic change. The topic call is
                        // made without awaiting.
                        await RenvedorApp.Current.Preferences.ReceiveNationalPushNotifications(IsNationalPushNotificationsToggled);
                        if (IsNationalPushNotificationsToggled)
                        {
                            PushNotificationsBLL.SubscribeToTopic(NotificationHelper.GetNationalNotificationTopic);
                        }
                        else
                        {
                            PushNotificationsBLL.UnsubscribeFromTopic(NotificationHelper.GetNationalNotificationTopic);
                        }
                        break;
                    case "emergencies":
                        await RenvedorApp.Current.Preferences.ReceiveEmergencyAlerts(IsEmergencyAlertToggled);
                        break;
                    case "events":
                        await RenvedorApp.Current.Preferences.ReceiveFavoriteEventUpdates(IsFavoritesEventsToggled);
                        break;
                    case "hotdeals":
                        await RenvedorApp.Current.Preferences.ReceiveFavoriteHotDealUpdates(IsFavoritiesHotDealsToggled);
                        break;
                }
            }
        }

        /// <summary>
        /// Nothing changes, and the item stays in the list, if the user cancels, the device is
        /// offline, or the preferences request returns null or fails.
        /// </summary>
        private async Task RemoveCampgroundSubscription(SubscribedCampgroundViewModel campground)
        {
            bool confirmation = await Application.Current.MainPage.DisplayAlert(AppResources.Campground_Subscribe_Title, AppResources.Campground_Unsubscribe_Message, AppResources.Campground_Action_Unsubscribe, AppResources._cancel);
            if (confirmation)
            {
                PushNotificationsBLL pushNotificationsBLL = new PushNotificationsBLL(deviceProfile, contentProfile);
                if (deviceProfile.HasConnection)
                {
                    var response = await pushNotificationsBLL.GetNotificationPreferencesAsync();
                    if (response != null && response.Success)
                    {
                        // Matches the server-side preference to the tapped campground by
                        // CampgroundID, taking the first match.
                        var campgroundPreference = response.NotificationPreferences
                            .FirstOrDefault(x => x.CampgroundID == campground.CampgroundID);
                        if(campgroundPreference != null)
                        {
                            // Unsubscribing is done by sending the preference back with
                            // SubscriptionType None rather than by removing it.
                            campgroundPreference.SubscriptionType = PushNotificationsBLL.SubscriptionType.None;
                            await pushNotificationsBLL.UpdateNotificationPreferenceAsync(campgroundPreference);
                            await RenvedorApp.Current.Preferences.DeleteSubscribedCampgroundAsync(campground.CampgroundID);
                            RenvedorApp.Current.MessageManager.ShortAlert(string.Format(AppResources.Campground_Unsubscribe_Alert, campground.Name));

                            if (campgroundsBLL != null)
                            {
                                // Fetches the campground through campgroundsBLL and clears
                                // IsSubscribed on the returned object, so other views reading it
                                // no longer show it as subscribed.
                                var tempCampground = await campgroundsBLL.GetCampgroundAsync(campground.CampgroundID);
                                if (tempCampground != null)
                                {
                                    tempCampground.IsSubscribed = false;
                                }
                            }
                        }
                        else
                        {
                            // The user is told the subscription was not found, but the item is
                            // still removed from the list below.
                            RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Campground_Subscribe_Not_Found);
                        }

                        // This runs for both the found and not-found cases, as long as the server
                        // response succeeded.
                        SubscribedCampgrounds.Remove(campground);
                    }
                }
            }
        }

        public bool IsCampgroundSubscriptionErrorVisible
        {
            get
            {
                // Count is never negative, so this is true exactly when the list is empty.
                return SubscribedCampgrounds.Count <= 0;
            }
        }

        public string CampgroundSubscriptionErrorMessage
        {
            get
            {
                // Example: offline with an empty list gives the no-connection text, online with an
                // empty list gives the none text, and a non-empty list gives an empty string.
                string message = "";
                if(IsCampgroundSubscriptionErrorVisible)
                {
                    // The connection check comes first, so an offline device with no subscriptions
                    // shows the no-connection text instead of the none text.
                    if (!deviceProfile.HasConnection)
                    {
                        message = AppResources.Notification_Campground_Message_No_Connection;
                    }
                    else if (SubscribedCampgrounds.Count == 0)
                    {
                        message = AppResources.Notification_Campground_Message_None;
                    }
                    return message;
                }

                return message;
            }
        }

        public IAsyncCommand<SubscribedCampgroundViewModel> DeleteSubscribedCommand { get; }
        public IAsyncCommand<string> ToggledCommand { get; }

        private bool _isFavoritiesHotDealsToggled;
        private bool _isFavoritesEventsToggled;
        private bool _isEmergencyAlertToggled;
        private bool _isNationalPushNoitificationsToggled;

        /// <summary>
        /// Each toggle setter raises PropertyChanged only when the value actually changes, so
        /// assigning the same value does not notify the view.
        /// </summary>
        public bool IsFavoritiesHotDealsToggled
        {
            get
            {
                return _isFavoritiesHotDealsToggled;
            }
            set
            {
                if (_isFavoritiesHotDealsToggled != value)
                {
                    _isFavoritiesHotDealsToggled = value;
                    OnPropertyChanged(nameof(IsFavoritiesHotDealsToggled));
                }
            }
        }
        public bool IsFavoritesEventsToggled
        {
            get
            {
                return _isFavoritesEventsToggled;
            }
            set
            {
                if (_isFavoritesEventsToggled != value)
                {
                    _isFavoritesEventsToggled = value;
                    OnPropertyChanged(nameof(IsFavoritesEventsToggled));
                }
            }
        }

        public bool IsEmergencyAlertToggled
        {
            get
            {
                return _isEmergencyAlertToggled;
            }
            set
            {
                if (_isEmergencyAlertToggled != value)
                {
                    _isEmergencyAlertToggled = value;
                    OnPropertyChanged(nameof(IsEmergencyAlertToggled));
                }
            }
        }

        /// <summary>
        /// This backing field has a different spelling from the property name, so searches for one
        /// will not find the other.
        /// </summary>
        public bool IsNationalPushNotificationsToggled
        {
            get
            {
                return _isNationalPushNoitificationsToggled;
            }
            set
            {
                if (_isNationalPushNoitificationsToggled != value)
                {
                    _isNationalPushNoitificationsToggled = value;
                    OnPropertyChanged(nameof(IsNationalPushNotificationsToggled));
                }
            }
        }
    }
}
