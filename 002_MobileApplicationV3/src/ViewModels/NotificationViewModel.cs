/*
 * Holds one notification for display: its type, status, update category, text, dates, optional
 * campground, deep link and photo. Derived flags let the view hide parts that have no data. Only
 * DeleteButtonCornerRadius raises a change notification; the other properties are plain values.
 */
using System;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class NotificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Enum values follow declaration order starting at zero, so reordering members changes
        /// their numbers.
        /// </summary>
        public enum NotificationTypes
        {
            Alert,
            Update,
            Push
        }

        public enum StatusTypes
        {
            Deleted,
            Viewed,
            New
        }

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

        public string MessageID { get; set; }
        public int ID { get; set; }
        public string Message { get; set; }
        public NotificationTypes NotificationType { get; set; }
        public string RemoteNotificationID { get; set; }
        public StatusTypes Status { get; set; }
        public string Title { get; set; }
        public UpdateTypes UpdateType { get; set; }
        public string VkrAccountNumber { get; set; }

        public string Photo { get; set; }
        public int PhotoMaxWidth { get; set; }

        /// <summary>
        /// Photo "a.jpg" with PhotoMaxWidth 300 gives a URL ending in
        /// a.jpg?width=300&amp;quality=60; with no photo it returns null.
        /// </summary>
        public string PhotoDisplayUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(Photo))
                    return string.Format("https://www.campground-photos.example/{0}?width={1}&quality=60", Photo, PhotoMaxWidth);

                return null;
            }
        }

        public bool HasPhoto
        {
            get { return !string.IsNullOrEmpty(Photo); }
        }

        public bool HasCampground
        {
            // CampgroundID 0 means the notification is not tied to a campground.
            get { return CampgroundID != 0; }
        }

        public bool HasDeepLink
        {
            get { return !string.IsNullOrWhiteSpace(DeepLink); }
        }

        private int _deleteButtonCornerRadius = 20;

        public int DeleteButtonCornerRadius
        {
            get
            {
                return _deleteButtonCornerRadius;
            }

            set
            {
                // Notifies only on a real change from its default of 20.
                if(_deleteButtonCornerRadius != value)
                {
                    _deleteButtonCornerRadius = value;
                    OnPropertyChanged(nameof(DeleteButtonCornerRadius));
                }
                
            }
        }
    }
}
