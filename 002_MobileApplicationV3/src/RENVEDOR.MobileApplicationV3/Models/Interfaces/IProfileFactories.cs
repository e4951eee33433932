/*
 * Declares factory contracts, two of them without members. NotificationsBLL uses the notification
 * updater's list of updated campground IDs and calls each of its Send methods only with a count
 * above zero.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public interface IContentProfileFactory
    {
    }

    public interface IDeviceProfileFactory
    {
    }

    public interface IContentUpdaterFactory
    {
        Task<ContentUpdateResults> SaveCampgroundData(byte[] campgroundData);

        Task ExtractCoreDataAsync();
    }

    public interface INotificationUpdaterFactory
    {
        List<int> GetUpdatedCampgrounds();

        void SendAlertNotifications(int iCount);

        void SendCampgroundNotifications(int iCount);

        void SendApplicationNotifications(int iCount);
    }
}
