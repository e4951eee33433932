using System;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;

[assembly: Xamarin.Forms.Dependency(typeof(RemoteConfigManagerDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    /// <summary>
    /// Exposes Firebase Remote Config values to shared code through the Xamarin.Forms
    /// DependencyService.
    /// </summary>
    public class RemoteConfigManagerDroid : IRemoteConfigManager
    {
        /// <summary>
        /// Fetches the remote parameters as the app starts; they serve once activated.
        /// </summary>
        public static async Task FetchAsync()
        {
            try
            {
                await FirebaseRemoteConfig.Instance.FetchAsync();
                // Fetched values take effect only once activated.
                FirebaseRemoteConfig.Instance.ActivateFetched();
            }
            catch (Exception)
            {
                // The defaults stay until the next start fetches.
            }
        }

        public T Get<T>(string key)
        {
            // Every value is read as a string and converted with the invariant culture, so "1.5"
            // gives 1.5 on any locale. Text that T cannot take throws.
            return (T)Convert.ChangeType(FirebaseRemoteConfig.Instance.GetString(key), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
