/*
 * Builds notification topic names for the national and dev channels, suffixed "ios" on iOS and
 * "android" on any other platform.
 */
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class NotificationHelper
    {
        public static string GetNationalNotificationTopic => $"all-{(DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : "android")}";

        public static string DevNotificationTopic => $"dev-{(DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : "android")}";
    }
}
