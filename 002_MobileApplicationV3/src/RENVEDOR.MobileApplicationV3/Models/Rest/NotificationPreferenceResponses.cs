using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class GetNotificationPreferenceResponse : BaseResponse
    {
        public int CampgroundID { get; set; }
        public PushNotificationsBLL.SubscriptionType SubscriptionType { get; set; }
    }

    public class GetNotificationPreferencesResponse : BaseResponse
    {
        public List<NotificationPreference> NotificationPreferences { get; set; }
    }

    public class RegisterDeviceResponse : BaseResponse
    {
    }

    public class UnRegisterDeviceResponse : BaseResponse
    {
    }

    public class UpdateAllNotificationPreferencesResponse : BaseResponse
    {
    }
}
