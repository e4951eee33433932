/*
 * Declares listing updated campgrounds as integers, plus sending alert, campground and application
 * notifications with counts.
 */
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    public interface INotificationUpdaterFactory
    {
        List<int> GetUpdatedCampgrounds();
        
        void SendAlertNotifications(int iCount);

        void SendCampgroundNotifications(int iCount);

        void SendApplicationNotifications(int iCount);
    }
}
