using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class NotificatinoHelper
    {
        public static string GetNationalNotificationTopic()
        {
            return $"all-{(DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : "android")}";
        }
    }
}
