/*
 * Counts of notifications from an update, split into emergency alerts, campground notifications
 * and application notifications.
 */
using System;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class NotificationUpdateResults
	{
        public int EmergencyAlerts { get; set; }
		public int CampgroundNotifications { get; set; }
        public int ApplicationNotifications { get; set; }
	}
}
