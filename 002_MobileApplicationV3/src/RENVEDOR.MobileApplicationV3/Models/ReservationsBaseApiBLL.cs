/*
 * An API client that adds nothing to BaseApiBLL and passes the device profile, error logger and
 * base URL to it.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class ReservationsBaseApiBLL : BaseApiBLL
    {
        public ReservationsBaseApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl)
            : base(deviceProfile, errorLogger, baseUrl)
        {
        }
    }
}
