/*
 * An HttpClient subclass that keeps a device profile and an error logger in protected fields for
 * derived clients to use.
 */
using System.Net.Http;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class BaseClient : HttpClient
    {

        protected IErrorLogger _errorLogger;
        protected DeviceProfile _deviceProfile;

        public BaseClient(DeviceProfile deviceProfile, IErrorLogger errorLogger)
        {
            _deviceProfile = deviceProfile;
            _errorLogger = errorLogger;
        }
    }
}
