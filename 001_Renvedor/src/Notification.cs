/*
 * SQLite-stored notification tied to a campground, with title, message, added and viewed dates,
 * type, alert ID, update category, status, account number, payload data and a deep link.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class Notification
	{
        public enum NotificationTypes
        {
            Alert,
            Update,
            Push
        }
        /// <summary>
        /// Deleted is value 0, so a new Notification's Status defaults to Deleted until it is set,
        /// not New.
        /// </summary>
        public enum StatusTypes
        {
            Deleted,
            Viewed,
            New
        }

        /// <summary>
        /// UpdateTypes.Push is value 0 and is the default for UpdateType; NotificationType likewise
        /// defaults to Alert.
        /// </summary>
        public enum UpdateTypes
        {
            Push,
            Campground,
            Event,
            Activity,
            Amenity,
            HotDeal,
            Attraction
        }

		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public int CampgroundID { get; set; }
		public string Message { get; set; }
        public string Title { get; set; }
		public DateTime DateViewed { get; set; }
		public DateTime DateAdded { get; set; }
        public NotificationTypes NotificationType { get; set; }

        public string AlertID { get; set; }
        public UpdateTypes UpdateType { get; set; }
        public StatusTypes Status { get; set; }

        public string VkrAccountNumber { get; set; }
        public string Data { get; set; }

        public string DeepLink { get; set; }
    }
}
