/*
 * Contract to check or request notification permission asynchronously, and to schedule a
 * notification with a title and a message.
 */
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public interface INotificationManager
    {
        Task<bool> IsNotificationsAllowed();

        Task<bool> RequestNotificationPermissionAsync();

        void ScheduleNotification(string title, string message);
    }
}
