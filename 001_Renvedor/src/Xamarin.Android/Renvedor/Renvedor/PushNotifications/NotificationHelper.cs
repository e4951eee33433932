/*
 * Wraps a context and, on Android 8.0 (API 26) and later, registers the notification channel with
 * ID "default" that push alerts are posted to. Older versions have no channels, so the constructor
 * returns without doing anything there. The notification manager is fetched on first use and then
 * kept in a field.
 */
using System;
using Android.Content;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Renvedor.Mobile.AL.PushNotifications
{
    public class NotificationHelper : ContextWrapper
    {
        public const string PRIMARY_CHANNEL = "default";
        NotificationManager _mManager;

        NotificationManager Manager
        {
            get
            {
                if (_mManager == null)
                {
                    _mManager = (NotificationManager)GetSystemService(NotificationService);
                }
                return _mManager;
            }
        }

        public NotificationHelper(Context context) : base(context)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }
            else
            {
                try
                {
                    // This ID must match the channel ID passed to NotificationCompat.Builder when
                    // alerts are posted. Errors while creating the channel are swallowed.
                    var nChannel = new NotificationChannel(PRIMARY_CHANNEL, "Primary Channel", NotificationImportance.Default);
                    {
                        nChannel.LightColor = (int)Color.Green;
                        nChannel.LockscreenVisibility = NotificationVisibility.Public;
                    };
                    Manager.CreateNotificationChannel(nChannel);
                }
                catch (Exception)
                {
                }

            }
        }

    }
}
