/*
 * Handles push notifications: it stores and registers the device's push token, turns an incoming
 * message into a system notification, and saves that message to the app's stored notification
 * list. Each entry point first builds a content profile and hands it to the app's preferences
 * store. It goes on only if that profile reports preferences as available. HandleMessage runs the
 * alert and then the save, and the alert is shown only when the user's PushNotifications
 * preference is on.
 */
using System;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.PushNotifications
{
    public class PushNotifications
    {
        public const string _PRIMARY_CHANNEL = "default";
      
        public static void HandleRegistration(string sRegistrationID)
        {
            // Both start empty and are not changed, so control reaches the registration branch
            // below whenever sRegistrationID is non-empty.
            string sOld = "";
            string sNew = "";

            // Does nothing until the app object exists and reports itself initialized.
            if (AndroidApp.App.Current != null && AndroidApp.App.Current.IsInitialized)
            {
                var userPreference = new UserPreference();

                var cProfile = new ContentProfileFactory().Construct();
                var dProfile = new DeviceProfileFactory().Construct();

                AndroidApp.App.Current.Preferences.UpdateContentProfile(cProfile);

                if (cProfile.IsPreferencesAvailable)
                {
                    userPreference = AndroidApp.App.Current.Preferences.GetUserPreferences();

                    if (string.IsNullOrEmpty(sOld))
                    {
                        if (!string.IsNullOrEmpty(sNew))
                        {
                            try
                            {
                                if (dProfile.HasConnection)
                                {
                                    var nBLL = new NotificationBLL(dProfile, cProfile);
                                    nBLL.UnRegisterDevice(sRegistrationID, "ANDROID");
                                    userPreference.PushNotificationIDSent = true;

                                    AndroidApp.App.Current.Preferences.Update<UserPreference>(userPreference);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        else if (!string.IsNullOrEmpty(sRegistrationID))
                        {
                            // The token and time are recorded as not yet sent before any network
                            // call. An offline or failed attempt therefore still leaves the token
                            // stored with PushNotificationIDSent set to false.
                            userPreference.PushNotificationRegistered = DateTime.Now;
                            userPreference.PushNotificationID = sRegistrationID;
                            userPreference.PushNotificationIDSent = false;

                            try
                            {
                                if (dProfile.HasConnection)
                                {
                                    var nBLL = new NotificationBLL(dProfile, cProfile);
                                    // Registers with the platform string "ANDROID". The token is
                                    // marked as sent only after this call returns.
                                    nBLL.RegisterDevice(sRegistrationID, "ANDROID");
                                    userPreference.PushNotificationIDSent = true;

                                    AndroidApp.App.Current.Preferences.Update<UserPreference>(userPreference);
                                }
                            }
                            catch (Exception)
                            {
                                userPreference.PushNotificationIDSent = false;
                            }

                            // Saves whatever state was reached. After a successful send this
                            // writes the same values a second time; otherwise it stores the unsent
                            // token.
                            AndroidApp.App.Current.Preferences.Update<UserPreference>(userPreference);
                        }
                    }
                }
            }
        }

        public static void HandleMessage(Context cContext, string sTitle, string sMessage, string sDeepLink)
        {
            // Blank or whitespace-only titles and messages are dropped, and both must have text
            // for anything to be shown or saved.
            if (!string.IsNullOrWhiteSpace(sTitle))
            {
                if (!string.IsNullOrWhiteSpace(sMessage))
                {
                    CreatePushNotificationAlert(cContext, sTitle, sMessage);
                    SavePushNotification(sTitle, sMessage, sDeepLink);
                }
            }
        }

        public static void Register(Context cContext)
        {
        }

        public static void UnSubscribe(Context cContext)
        {
        }

        public static void CreatePushNotificationAlert(Context cContext, string sTitle, string sMessage)
        {
            var cProfile = new ContentProfileFactory().Construct();

            AndroidApp.App.Current.Preferences.UpdateContentProfile(cProfile);

            UserPreference pPreference = null;

            var acfPreferences = AndroidApp.App.Current.Preferences;

            pPreference = acfPreferences.GetUserPreferences();

            if ((pPreference != null) && (cProfile.IsPreferencesAvailable))
            {
                if (pPreference.PushNotifications)
                {
                    try
                    {
                        // Tapping the alert opens MainActivity with LoadType set to NOTIFY. The
                        // task stack builder adds its parent activities, so Back leads through
                        // them.
                        Intent intent = new Intent(cContext, typeof(MainActivity));
                        var bundle = new Android.OS.Bundle();
                        bundle.PutString("LoadType", "NOTIFY");
                        intent.PutExtras(bundle);
                        var stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(cContext);
                        stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
                        stackBuilder.AddNextIntent(intent);

                        // Request code 0 with UpdateCurrent makes each new alert reuse one pending
                        // intent and replace its extras.
                        PendingIntent pendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);

                        // Posted to the "default" channel, which must exist on API 26 and later;
                        // NotificationHelper creates it.
                        var notificationBuilder = new NotificationCompat.Builder(cContext, _PRIMARY_CHANNEL)
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent)
                            .SetContentTitle(sTitle)
                            .SetSmallIcon(Resource.Drawable.push_icon)
                            .SetContentText(sMessage);

                        var notificationManager = (NotificationManager)cContext.GetSystemService(Context.NotificationService);
                        // Every alert uses notification ID 0, so a new push replaces the previous
                        // one in the tray.
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Debug("PushNotifications", "Error Sending Notify: " + ex.Message);
                    }
                }
            }
        }

        public static void SavePushNotification(string sTitle, string sMessage, string sDeepLink)
        {
            var cProfile = new ContentProfileFactory().Construct();

            AndroidApp.App.Current.Preferences.UpdateContentProfile(cProfile);

            var dProfile = new DeviceProfileFactory().Construct();
            var nBLL = new NotificationBLL(dProfile, cProfile);

            Renvedor.Mobile.Models.Notification pNotification = null;

            if (cProfile.IsPreferencesAvailable)
            {
                pNotification = new Renvedor.Mobile.Models.Notification();
                // A fresh GUID is made on each save, so the same title and message received twice
                // are stored as two notifications.
                pNotification.AlertID = Guid.NewGuid().ToString();
                pNotification.Title = sTitle;
                pNotification.Message = sMessage;
                pNotification.NotificationType = Models.Notification.NotificationTypes.Push;
                pNotification.DateAdded = DateTime.Now;
                // New status makes the notification list adapter show the item at full opacity,
                // since only Viewed items are dimmed.
                pNotification.Status = Models.Notification.StatusTypes.New;
                pNotification.UpdateType = Models.Notification.UpdateTypes.Push;
                pNotification.DeepLink = sDeepLink;

                AndroidApp.App.Current.Preferences.AddNotification(pNotification);
            }
        }

        public static void SubscribeToTopic(string sTopic)
        {
            try
            {
                // Failures are swallowed, so callers get no sign that a subscription did not
                // happen.
                FirebaseMessaging.Instance.SubscribeToTopic(sTopic);
            }
            catch (Exception)
            {
            }
        }

    }
}
