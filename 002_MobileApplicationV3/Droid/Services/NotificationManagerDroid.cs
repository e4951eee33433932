/*
 * Checks and requests notification permission and posts local notifications. The permission checks
 * go through Xamarin.Essentials with a custom permission type. ScheduleNotification posts straight
 * away rather than at a later time. It makes sure the channel exists, then builds a notification
 * that opens MainActivity when tapped.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Renvedor.MobileApplicationV3.Droid.Models.Objects.Notifications;
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(NotificationManagerDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class NotificationManagerDroid : Renvedor.MobileApplicationV3.Models.INotificationManager
    {
        private const string ChannelId = "default";
        /// <summary>
        /// Static counter shared by every instance, so each notification gets a new id (0, 1, 2,
        /// ...) and none replaces an earlier one.
        /// </summary>
        private static int _notificationId;

        public async Task<bool> IsNotificationsAllowed()
        {
            return await Permissions.CheckStatusAsync<NotificationPermissions>() == PermissionStatus.Granted;
        }

        public async Task<bool> RequestNotificationPermissionAsync()
        {
            return await Permissions.RequestAsync<NotificationPermissions>() == PermissionStatus.Granted;
        }

        public void ScheduleNotification(string title, string message)
        {
            var context = Android.App.Application.Context;
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // From Android O onward a notification is posted only on an existing channel; creating
            // one with an id that already exists does nothing, so this is repeated on every call.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Renvedor", NotificationImportance.Default));
            }

            // Request code 0 with UpdateCurrent means all notifications share one pending intent
            // that opens MainActivity.
            var pendingIntent = PendingIntent.GetActivity(context, 0, new Intent(context, typeof(MainActivity)), PendingIntentFlags.UpdateCurrent);
            var builder = new NotificationCompat.Builder(context, ChannelId)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Resource.Drawable.icon);

            // The post-increment gives the first notification id 0.
            manager.Notify(_notificationId++, builder.Build());
        }
    }
}
