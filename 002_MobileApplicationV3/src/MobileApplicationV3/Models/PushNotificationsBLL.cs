/*
 * Manages this device's push notification setup. It registers or unregisters the device's Firebase
 * token with a notification web service. It keeps per-campground notification preferences on that
 * service in step with Firebase topic subscriptions on the device, and it stores incoming
 * notifications through PreferencesBLL. Each instance method that calls the service builds a fresh
 * PushNotificationsApiBLL from the device profile held since construction and
 * AppSettings.NotificationServicesBaseUrl. Single-campground preference changes update the local
 * topic subscription first, then send the preference to the service. The topic name comes from the
 * campground alias and platform.
 */
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

using System.Linq;
using System.Collections.Generic;

using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Factories;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class PushNotificationsBLL
    {
        /// <summary>
        /// Sent to the service alongside the token. Callers here pick iOS only when
        /// Device.RuntimePlatform is exactly "iOS"; every other platform maps to Android.
        /// </summary>
        public enum DeviceType
        {
            Android,
            iOS
        }

        /// <summary>
        /// Only None causes a topic unsubscribe in UpdateTopicSubscriptionAsync. All and Onsite
        /// both subscribe to the same campground topic, and the difference between them is passed
        /// only to the service.
        /// </summary>
        public enum SubscriptionType
        {
            All,
            Onsite,
            None
        }

        /// <summary>
        /// Supplies each API client's device context and the SubscriberID for preferences built in
        /// this class.
        /// </summary>
        DeviceProfile _deviceProfile;
        ContentProfile _contentProfile;

        /// <summary>
        /// Copied once in the constructor, so it keeps the string the content profile held at that
        /// moment.
        /// </summary>
        public string _campgroundsUpdatedXmlLocation;

        public PushNotificationsBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;

            _campgroundsUpdatedXmlLocation = _contentProfile.CampgroundsUpdatedXmlLocation;
        }

        /// <summary>
        /// Turns off all five preference flags before touching the service or Firebase. It then
        /// removes this token from the service and drops the stored campground topic and the dev
        /// and national topics. The final call unregisters the device from Firebase, after the
        /// token has already been read for the service call.
        /// </summary>
        public async Task UnregisterForPushNotifications()
        {
            await RenvedorApp.Current.Preferences.ReceiveNationalPushNotifications(false);
            await RenvedorApp.Current.Preferences.ReceivePushNotifications(false);

            await RenvedorApp.Current.Preferences.ReceiveEmergencyAlerts(false);
            await RenvedorApp.Current.Preferences.ReceiveFavoriteEventUpdates(false);
            await RenvedorApp.Current.Preferences.ReceiveFavoriteHotDealUpdates(false);

            await UnRegisterDeviceAsync(CrossFirebasePushNotification.Current.Token, Device.RuntimePlatform == "iOS" ? DeviceType.iOS : DeviceType.Android);

            // Only one campground topic is tracked in preferences; a null or empty value skips the
            // unsubscribe.
            var topicString = await RenvedorApp.Current.Preferences.SubscribedCampgroundTopicId();

            if(!String.IsNullOrEmpty(topicString))
            {
                UnsubscribeFromTopic(topicString);
            }
          
            // These two calls go straight to the plugin rather than through UnsubscribeFromTopic,
            // so an exception here is not swallowed and ends the method before the Firebase
            // unregistration.
            CrossFirebasePushNotification.Current.Unsubscribe(NotificationHelper.DevNotificationTopic);
            CrossFirebasePushNotification.Current.Unsubscribe(NotificationHelper.GetNationalNotificationTopic);

            CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
        }
        /// <summary>
        /// Subscribes to the national topic and enables the general and national flags. It then
        /// registers the given token with the service, attaching the logged-in user id only when
        /// the app reports the user as authenticated; otherwise userId stays null.
        /// </summary>
        public async Task RegisterForPushNotifications(string fcmToken)
        {
            CrossFirebasePushNotification.Current.Subscribe(NotificationHelper.GetNationalNotificationTopic);

            await RenvedorApp.Current.Preferences.ReceivePushNotifications(true);
            await RenvedorApp.Current.Preferences.ReceiveNationalPushNotifications(true);

            ContentProfile activeProfile = RenvedorApp.Current.GetContentProfile();
            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            // Registration runs through a new instance built from the app's current profiles, not
            // from the profiles this instance was constructed with.
            var _pushNotificationBLL = new PushNotificationsBLL(deviceProfile, activeProfile);

            string userId = null;
            var isAuthenticated = await RenvedorApp.Current.IsAuthenticated(deviceProfile, activeProfile);
            if (isAuthenticated)
            {
                userId = await RenvedorApp.Current.Preferences.LoggedInUserID();
            }

            await _pushNotificationBLL.RegisterDeviceAsync(fcmToken, Device.RuntimePlatform == "iOS" ? DeviceType.iOS : DeviceType.Android, userId);
        }
        /// <summary>
        /// Creates a client with no error logger and sends the token, platform and optional user
        /// id. The response is not returned to the caller.
        /// </summary>
        public async Task RegisterDeviceAsync(string token, DeviceType deviceType, string userId)
        {         
            var pushNotificationsApiBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var response = await pushNotificationsApiBLL.RegisterDevice(token, deviceType, userId);
        }
        public async Task UnRegisterDeviceAsync(string token, DeviceType deviceType)
        {
            var pushNotificationsApiBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var response = await pushNotificationsApiBLL.UnRegisterDevice(token, deviceType);
        }
        /// <summary>
        /// Persists an already built notification through a PreferencesBLL created from the app's
        /// current content profile.
        /// </summary>
        public async Task HandleNotificationAsync(Notification notification, bool toggleRefresh = false)
        {
            // If RenvedorApp.Current is null, the null-conditional passes a null content profile
            // to PreferencesBLL.
            var preferencesBll = new PreferencesBLL(RenvedorApp.Current?.GetContentProfile());
            await preferencesBll?.AddNotificationAsync(notification);
        }
        /// <summary>
        /// Turns a raw payload dictionary into a Notification with NotificationFactory, then stores
        /// it the same way as the other overload.
        /// </summary>
        public async Task HandleNotificationAsync(IDictionary<string, object> notificationData, bool toggleRefresh = false)
        {
            var notification = NotificationFactory.Construct(notificationData);
            var preferencesBll = new PreferencesBLL(RenvedorApp.Current?.GetContentProfile());
            await preferencesBll?.AddNotificationAsync(notification);
        }

        public async Task<GetNotificationPreferenceResponse> GetNotificationPreferenceAsync(int campgroundId)
        {
            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var notificationPrefResponse = await pushNotifBLL.GetNotificationPreference(campgroundId);
            return notificationPrefResponse;
        }

        public async Task<GetNotificationPreferencesResponse> GetNotificationPreferencesAsync()
        {            
            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var notificationPrefResponse = await pushNotifBLL.GetNotificationPreferences();
            return notificationPrefResponse;
        }

        /// <summary>
        /// Updates the topic subscription first, then posts a preference whose SubscriberID is this
        /// device's DeviceID.
        /// </summary>
        public async Task<AddNotificationPreferenceResponse> AddNotificationPreferenceAsync(int campgroundId, DeviceType deviceType, SubscriptionType subscriptionType)
        {
            await UpdateTopicSubscriptionAsync(campgroundId, subscriptionType);

            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var notificationPrefResponse = await pushNotifBLL.AddNotificationPreference(new NotificationPreference
            {
                CampgroundID = campgroundId,
                DeviceType = deviceType,
                SubscriberID = this._deviceProfile.DeviceID,
                SubscriptionType = subscriptionType
            });

            return notificationPrefResponse;
        }

        /// <summary>
        /// Sends the caller's preference unchanged, so the caller must set SubscriberID and
        /// DeviceType; only CampgroundID and SubscriptionType are read here for the topic update.
        /// </summary>
        public async Task<AddNotificationPreferenceResponse> AddNotificationPreferenceAsync(NotificationPreference notificationPreference)
        {
            await UpdateTopicSubscriptionAsync(notificationPreference.CampgroundID, notificationPreference.SubscriptionType);

            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var notificationPrefResponse = await pushNotifBLL.AddNotificationPreference(notificationPreference);

            return notificationPrefResponse;
        }

        /// <summary>
        /// Identical to the matching AddNotificationPreferenceAsync overload. The service's add
        /// call is used for updates as well.
        /// </summary>
        public async Task<AddNotificationPreferenceResponse> UpdateNotificationPreferenceAsync(int campgroundId, DeviceType deviceType, SubscriptionType subscriptionType)
        {
            await UpdateTopicSubscriptionAsync(campgroundId, subscriptionType);

            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var notificationPrefResponse = await pushNotifBLL.AddNotificationPreference(new NotificationPreference
            {
                CampgroundID = campgroundId,
                DeviceType = deviceType,
                SubscriberID = this._deviceProfile.DeviceID,
                SubscriptionType = subscriptionType
            });

            return notificationPrefResponse;
        }

        /// <summary>
        /// The topic update happens inside AddNotificationPreferenceAsync, so it is not repeated
        /// here.
        /// </summary>
        public async Task<AddNotificationPreferenceResponse> UpdateNotificationPreferenceAsync(NotificationPreference notificationPreference)
        {
            var  notificationPrefResponse = await this.AddNotificationPreferenceAsync(notificationPreference);

            return notificationPrefResponse;
        }

        /// <summary>
        /// Clears preferences on the service only. Campground topics subscribed on the device stay
        /// in place.
        /// </summary>
        public async Task<DeleteAllNotificationPreferencesResponse> DeleteAllCampgroundNotificationPreferencesAsync()
        {
            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var deleteResponse = await pushNotifBLL.DeleteAllNotificationPreferences();
            return deleteResponse;
        }
        /// <summary>
        /// Passing None removes the campground's topic subscription before the service deletes the
        /// preference.
        /// </summary>
        public async Task<DeleteAllNotificationPreferencesResponse> DeleteNotificationPreferenceAsync(int campgroundId)
        {
            await UpdateTopicSubscriptionAsync(campgroundId, SubscriptionType.None);

            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var deleteResponse = await pushNotifBLL.DeleteNotificationPreference(campgroundId);
            return deleteResponse;
        }
        /// <summary>
        /// Changes every preference on the service only; no topic subscriptions are added or
        /// removed here.
        /// </summary>
        public async Task<UpdateAllNotificationPreferencesResponse> UpdateAllNotificationPreferencesAsync(SubscriptionType subscriptionType)
        {
            PushNotificationsApiBLL pushNotifBLL = new PushNotificationsApiBLL(_deviceProfile, errorLogger: null, AppSettings.NotificationServicesBaseUrl);
            var deleteResponse = await pushNotifBLL.UpdateAllNotificationPreferences(subscriptionType);
            return deleteResponse;
        }

        /// <summary>
        /// Builds the Firebase topic as alias plus platform suffix. For example, a campground with
        /// alias "lakeside" on iOS gives "lakeside-ios", and on any other platform
        /// "lakeside-android". Returns an empty string when the campground lookup yields null.
        /// </summary>
        public async Task<string> GetTopicStringAsync(int campgroundId)
        {
            string topic = "";

            // get alias - can't get it from app session because we could have been subscribed to any campground
            CampgroundsBLL campgroundsBLL = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());

            if (campgroundsBLL != null)
            {
                var campground = await campgroundsBLL.GetCampgroundAsync(campgroundId, false);

                if (campground != null)
                {
                    // The platform comes from DeviceInfo here, while the registration methods
                    // above use Device.RuntimePlatform.
                    topic = $"{campground.Alias}-{(DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : "android")}";
                }
            }

            return topic;
        }

        /// <summary>
        /// Subscribes or unsubscribes the campground topic depending on whether subscriptionType is
        /// None. It checks SubscribedTopics so that an existing subscription is not repeated and a
        /// missing one is not removed. A blank topic does nothing. Any exception, including one
        /// from the campground lookup, is caught and dropped, so the service call in the callers
        /// still runs.
        /// </summary>
        public async Task UpdateTopicSubscriptionAsync(int campgroundId, SubscriptionType subscriptionType)
        {
            try
            {
                var topicString = await GetTopicStringAsync(campgroundId);

                if (!string.IsNullOrWhiteSpace(topicString))
                {
                    if (subscriptionType == SubscriptionType.None)
                    {
                        if (CrossFirebasePushNotification.Current.SubscribedTopics.Contains(topicString))
                        {
                            UnsubscribeFromTopic(topicString);
                        }
                    }
                    else
                    {
                        if (!CrossFirebasePushNotification.Current.SubscribedTopics.Contains(topicString))
                        {
                            SubscribeToTopic(topicString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {


            }

        }


        /// <summary>
        /// Subscribes to "all-ios" or "all-android". Unlike the helpers below, an exception here
        /// reaches the caller.
        /// </summary>
        public static void SubscribeToDefaultDeviceTopic()
        {
            string platform = DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : "android";

            CrossFirebasePushNotification.Current.Subscribe("all-" + platform);
        }
        /// <summary>
        /// Exceptions from the plugin are caught and ignored, so callers get no signal that the
        /// subscription failed.
        /// </summary>
        public static void SubscribeToTopic(string topic)
        {
            try
            {
                CrossFirebasePushNotification.Current.Subscribe(topic);
            }
            catch (Exception ex)
            {


            }
        }
        /// <summary>
        /// Exceptions from the plugin are caught and ignored, as in SubscribeToTopic.
        /// </summary>
        public static void UnsubscribeFromTopic(string topic)
        {
            try
            {
                CrossFirebasePushNotification.Current.Unsubscribe(topic);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Removes every topic, then resubscribes the platform-wide default topic so the device
        /// still receives those broadcasts. If UnsubscribeAll throws, the default subscription is
        /// skipped and the exception is swallowed.
        /// </summary>
        public static void UnsubscribeFromAll()
        {
            try
            {
                CrossFirebasePushNotification.Current.UnsubscribeAll();

                SubscribeToDefaultDeviceTopic();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
