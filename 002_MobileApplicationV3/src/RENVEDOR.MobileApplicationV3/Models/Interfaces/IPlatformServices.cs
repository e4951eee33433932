/*
 * Groups small platform contracts across two namespaces: opening a map at a location, resolving a
 * URI string, switching to portrait or unlocking orientation, reading typed remote config values,
 * hiding the keyboard and deleting cookies.
 */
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

    public interface IOrientationService
    {
        void Portrait();

        void Unlock();
    }

    public interface IRemoteConfigManager
    {
        T Get<T>(string key);
    }
}

namespace Renvedor.MobileApplicationV3.Models.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }

    public interface ICookieManager
    {
        void DeleteAllCookies();
    }
}
