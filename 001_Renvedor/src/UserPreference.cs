/*
 * SQLite-stored user settings: SD card use, data usage and roaming, the push and per-category
 * notification switches, units, location tracking, and push registration state.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class UserPreference
    {
      	/// <summary>
      	/// English is value 0, so a new preference defaults to English units.
      	/// </summary>
      	public enum Units 
      	{
      		English,
      		Metric
      	}

		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
        public bool UseSDCard { get; set; }

		/// <summary>
		/// Enum type is defined in PreferencesBLL, so its stored values follow that enum's members.
		/// </summary>
		public PreferencesBLL.DataUsageSettingTypes DataUsageSettings { get; set;}
		public bool PushNotifications { get; set; }
		public bool DataUsageOnRoaming { get; set; }
		public bool EventNotifications { get; set; }
		public bool ActivityNotifications { get; set; }
		public bool AttractionNotifications { get; set; }
		public bool HotDealNotifications { get; set; }
		public bool AmenityNotifications { get; set; }
        public bool VkrUpcomingAlertNotifications { get; set; }

		public Units Unit { get; set; }
		public bool AllowLocationTracking { get; set; }

		/// <summary>
		/// Push registration state: the ID, when it was registered, and whether that ID has been
		/// sent. PushNotificationIDSent starts false.
		/// </summary>
		public string PushNotificationID { get; set; }
		public DateTime PushNotificationRegistered { get; set; }
		public bool PushNotificationIDSent { get; set; }
    }
}
