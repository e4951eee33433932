/*
 * Opens an external map app at a location through an Android view intent.
 */
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(MapNavigationDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class MapNavigationDroid : IMapNavigation
    {
        public Task OpenAsync(Location location, MapLaunchOptions options)
        {
            // Invariant culture keeps "." as the decimal point, so a device locale using ","
            // cannot break the URI.
            var latLong = string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.Latitude, location.Longitude);
            // For 44.5, -110.2 in driving mode this gives "google.navigation:q=44.5,-110.2";
            // otherwise "geo:44.5,-110.2?q=44.5,-110.2(Name)", with empty parentheses when options
            // is null.
            var uri = options?.NavigationMode == NavigationMode.Driving
                ? "google.navigation:q=" + latLong
                : "geo:" + latLong + "?q=" + latLong + "(" + options?.Name + ")";

            Platform.CurrentActivity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
            return Task.CompletedTask;
        }
    }
}
