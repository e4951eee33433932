using System.Net.Http;

namespace Renvedor.MobileApplicationV3.Models
{
    public class BaseApiBLL
    {
        protected readonly HttpClient _webClient = new HttpClient();
        protected readonly DeviceProfile _deviceProfile;
        protected readonly IErrorLogger _errorLogger;
        protected readonly string _baseUrl;

        public BaseApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl)
        {
            _deviceProfile = deviceProfile;
            _errorLogger = errorLogger;
            _baseUrl = baseUrl;
        }
    }
}
