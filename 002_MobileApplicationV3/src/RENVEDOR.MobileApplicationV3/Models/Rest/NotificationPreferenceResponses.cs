/*
 * Declares the replies of the notification service: two read replies with their own XML namespace,
 * and three that carry only the shared response fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    [XmlRoot(Namespace = "http://api.campground-service.example/")]
    public class GetNotificationPreferenceResponse : BaseResponse
    {
        public int CampgroundID { get; set; }
        public PushNotificationsBLL.SubscriptionType SubscriptionType { get; set; }
    }

    [XmlRoot(Namespace = "http://api.campground-service.example/")]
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
