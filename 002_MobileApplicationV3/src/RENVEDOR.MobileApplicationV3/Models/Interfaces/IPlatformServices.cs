using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Models
{
    public interface IMapNavigation
    {
        Task OpenAsync(Location location, MapLaunchOptions options);
    }

    public interface IUriResolver
    {
        string GetUriString(string uri);
    }
}

namespace Renvedor.MobileApplicationV3.Models.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}

namespace Renvedor.MobileApplicationV3.Models
{
    public interface IOrientationService
    {
        void Portrait();

        void Unlock();
    }
}

namespace Renvedor.MobileApplicationV3.Models
{
    public interface IRemoteConfigManager
    {
        T Get<T>(string key);
    }
}

namespace Renvedor.MobileApplicationV3.Models.Interfaces
{
    public interface ICookieManager
    {
        void DeleteAllCookies();
    }
}
