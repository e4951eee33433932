/*
 * Locks or frees the current activity's screen orientation.
 */
using Android.Content.PM;
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;

[assembly: Xamarin.Forms.Dependency(typeof(OrientationServiceDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class OrientationServiceDroid : IOrientationService
    {
        public void Portrait()
        {
            Xamarin.Essentials.Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Portrait;
        }

        public void Unlock()
        {
            // Unspecified hands the choice back to the system and the sensor.
            Xamarin.Essentials.Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
