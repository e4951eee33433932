/*
 * Counts returned by a notification update, split into emergency alerts, campground notifications
 * and application notifications.
 */
using System;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class NotificationUpdateResults
    {
        public NotificationUpdateResults()
        {
        }

        public int EmergencyAlerts { get; set; }
        public int CampgroundNotifications { get; set; }
        public int ApplicationNotifications { get; set; }
    }
}
