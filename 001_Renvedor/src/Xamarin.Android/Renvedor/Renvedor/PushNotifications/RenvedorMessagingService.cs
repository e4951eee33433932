/*
 * Receives Firebase Cloud Messaging messages and passes a title, a body and an optional deep link
 * to PushNotifications.HandleMessage. A message with a notification payload takes its title and
 * body from that payload. A data-only message has every key logged, and its title, body and
 * deep-link keys are read, with any missing key passed as null.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Firebase.Messaging;

namespace Renvedor.Mobile.AL.PushNotifications
{
    /// <summary>
    /// Registered for the Firebase messaging intent so that Firebase delivers incoming messages to
    /// this service.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class RenvedorMessagingService : FirebaseMessagingService
    {
        const string TAG = "RenvedorMessagingService";

        public override void OnMessageReceived(RemoteMessage rmMessage)
        {
            if (rmMessage.GetNotification() != null)
            {
                // The deep link always comes from the data payload, even when the title and body
                // come from the notification.
                var sDeepLink = rmMessage.Data.ContainsKey("deep-link") ? rmMessage.Data["deep-link"] : null;
                PushNotifications.HandleMessage(this, rmMessage.GetNotification().Title, rmMessage.GetNotification().Body, sDeepLink);
            }
            else
            {
                // A message with neither a notification nor any data is dropped without a call to
                // HandleMessage.
                if (rmMessage.Data.Keys.Count > 0)
                {
                    foreach (string key in rmMessage.Data.Keys)
                    {
                        string value = rmMessage.Data[key];
                        Log.Debug("Notification", "key: {0} value: {1}", key, value);

                    }

                    var sTitle = rmMessage.Data.ContainsKey("title") ? rmMessage.Data["title"] : null;
                    var sBody = rmMessage.Data.ContainsKey("body") ? rmMessage.Data["body"] : null;
                    var sDeepLink = rmMessage.Data.ContainsKey("deep-link") ? rmMessage.Data["deep-link"] : null;
                    PushNotifications.HandleMessage(this, sTitle, sBody, sDeepLink);
                }
            }
        }

        // Only the base implementation runs.
        public override void OnDeletedMessages()
        {

            base.OnDeletedMessages();
        }
    }
}
