/*
 * SQLite row for one notification, with enums for its status, its kind and the kind of content it
 * concerns.
 */
using System;
using SQLite;
using Newtonsoft.Json;


namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Notification
    {



        public Notification()
        {
        }

        /// <summary>
        /// The members take their implicit values in declaration order (Deleted is 0, New is 2), so
        /// reordering them changes their numeric values.
        /// </summary>
        public enum StatusTypes
        {
            Deleted,
            Viewed,
            New
        }

        public enum NotificationTypes
        {

            Alert,
            Update,
            Push
        }


        /// <summary>
        /// UpdateTypes.Push and NotificationTypes.Push belong to separate enums, and they are not
        /// interchangeable.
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

        public string AlertID { get; set; }
        public int CampgroundID { get; set; }
        public string Data { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime DateViewed { get; set; }


        public string DeepLink { get; set; }


        /// <summary>
        /// This is our database index and primary key
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Message { get; set; }
        public string MessageID { get; set; }
        public NotificationTypes NotificationType { get; set; }
        public string RemoteNotificationID { get; set; }
        public StatusTypes Status { get; set; }
        public string Title { get; set; }
        public UpdateTypes UpdateType { get; set; }
        public string VkrAccountNumber { get; set; }
    }
}
