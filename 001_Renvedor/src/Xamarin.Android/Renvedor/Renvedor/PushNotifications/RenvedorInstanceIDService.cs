/*
 * Receives Firebase instance ID token refreshes as an Android service, declared through its
 * attributes. Each non-blank refreshed token is handed to SendRegistrationToServer, and the device
 * is then subscribed to the "all-android" topic. Subscription errors are ignored.
 */
using System;
using Android.App;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;

namespace Renvedor.Mobile.AL.PushNotifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class RenvedorInstanceIDService : FirebaseInstanceIdService
	{
        const string TAG = "RenvedorIIDService";

        public override void OnTokenRefresh()
        {
            var sRefreshedToken = FirebaseInstanceId.Instance.Token;

            Log.Debug(TAG, "Refreshed token received.");
                   
            // A blank token is skipped, so no topic subscription happens until a real token
            // arrives.
            if (!string.IsNullOrWhiteSpace(sRefreshedToken))
            {
                SendRegistrationToServer(sRefreshedToken);

                try
                {
                    FirebaseMessaging.Instance.SubscribeToTopic("all-android");
                }
                catch (Exception)
                {
                }
            }
        }

        void SendRegistrationToServer(string sToken)
        {
        }
    }
}
