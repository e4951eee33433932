/*
 * A subscriber's subscription to notifications for one campground. Its subscription type and
 * device type are enums declared in PushNotificationsBLL.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class NotificationPreference
    {
        public NotificationPreference()
        {
        }

        public string SubscriberID { get; set; }
        public int CampgroundID { get; set; }
        public PushNotificationsBLL.SubscriptionType SubscriptionType { get; set; }
        public PushNotificationsBLL.DeviceType DeviceType { get; set; }

    }
}
