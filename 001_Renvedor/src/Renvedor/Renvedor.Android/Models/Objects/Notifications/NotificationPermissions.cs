/*
 * Defines a Xamarin.Essentials permission for posting Android notifications, so it can be checked
 * or requested like the built-in permissions.
 */
using Android;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Droid.Models.Objects.Notifications
{
    public class NotificationPermissions : Xamarin.Essentials.Permissions.BasePlatformPermission
    {
        /// <summary>
        /// The single entry is flagged as a runtime permission, so the user is asked for it at run
        /// time.
        /// </summary>
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new List<(string androidPermission, bool isRuntime)>
            {
                (global::Android.Manifest.Permission.PostNotifications, true)
            }.ToArray();
    }
}
