/*
 * Holds the HTTP client, device profile and base URL shared by API-backed subclasses such as
 * AccountsBLL. Each instance creates its own BaseClient.
 */
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class BaseApiBLL
    {
        protected readonly BaseClient _webClient;
        protected readonly DeviceProfile _deviceProfile;
        protected readonly string _baseUrl;

        public BaseApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl)
        {
            _webClient = new BaseClient(deviceProfile, errorLogger);
            _deviceProfile = deviceProfile;
            _baseUrl = baseUrl;
        }
    }
}
