/*
 * Holds the campgrounds changed by a content update and schedules fixed local notifications about
 * updates and alerts. The send methods ignore the count they are given, use fixed text, do nothing
 * when no notification manager exists, and swallow any exception.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    public class NotificationUpdaterFactory : INotificationUpdaterFactory
    {
        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;
        private List<int> UpdatedCampgrounds { get; set; }

        public NotificationUpdaterFactory(ContentProfile contentProfile, DeviceProfile deviceProfile, ContentUpdateResults curResults)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;
            // The list reference from the results is kept as is; null results give an empty list,
            // while results whose list is null leave this null for GetUpdatedCampgrounds to
            // handle.
            UpdatedCampgrounds = (curResults != null) ? curResults.CampgroundsUpdated : new List<int>();
        }

        /// <summary>
        /// Never returns null; callers get an empty list when no update list is available.
        /// </summary>
        public List<int> GetUpdatedCampgrounds()
        {
            if (UpdatedCampgrounds == null)
            {
                return new List<int>();
            }

            return UpdatedCampgrounds;
        }

        public void SendApplicationNotifications(int iCount)
        {
        }

        public void SendAlertNotifications(int iCount)
        {
            try
            {
                string sTitle = "Emergency Alert";
                string sBody = "There are emergency alerts for your upcoming campgrounds reservations.";

                // The null-conditional call skips scheduling when the app has no notification
                // manager.
                RenvedorApp.Current.NotificationManager?.ScheduleNotification(sTitle, sBody);
            }
            catch (System.Exception)
            {

            }
        }

        public void SendCampgroundNotifications(int iCount)
        {
            try
            {
                string sTitle = "Campground Updates";
                string sBody = "There are updates to your favorite campgrounds.";

                // Same fixed-message pattern as the alert notification, with campground-specific
                // text.
                RenvedorApp.Current.NotificationManager?.ScheduleNotification(sTitle, sBody);
            }
            catch (System.Exception)
            {

            }
        }
    }
}
