/*
 * Clears every cookie in the Android web view cookie store for the shared code.
 */
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(CookieManagerDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class CookieManagerDroid : ICookieManager
    {
        public void DeleteAllCookies()
        {
            Android.Webkit.CookieManager.Instance.RemoveAllCookies(null);
            // Writes the cleared store to persistent storage straight away.
            Android.Webkit.CookieManager.Instance.Flush();
        }
    }
}
