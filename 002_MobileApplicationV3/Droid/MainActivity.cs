/*
 * Android entry activity that starts the shared Forms app. OnCreate initialises the platform
 * libraries, then loads App and starts a remote-config fetch without waiting for it. Permission
 * results are forwarded to Xamarin.Essentials, and the back button is passed to Android only when
 * the shared app allows it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.Geofence;
using Renvedor.MobileApplicationV3.Models.Objects.Geofences;
using Xamarin.Forms.Platform.Android;

namespace Renvedor.MobileApplicationV3.Droid
{
    [Activity(Label = "Renvedor", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Essentials is initialised first because the platform services read
            // Platform.CurrentActivity, and Forms.Init must run before the App object is created.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.FormsGoogleMaps.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            // Geofence events are sent to CrossGeofenceListener from this point, before the app's
            // pages load.
            CrossGeofence.Initialize<CrossGeofenceListener>();

            LoadApplication(new App());
            // The discarded task lets OnCreate return before the fetch completes.
            _ = Services.RemoteConfigManagerDroid.FetchAsync();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Essentials awaits this callback to finish its own permission requests, such as the
            // notification permission check.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            var app = (App)Xamarin.Forms.Application.Current;
            // With no modal open and DoBack false the press is ignored, so the activity is not
            // closed or sent to the background.
            if (app.MainPage.Navigation.ModalStack.Count > 0 || app.DoBack)
            {
                base.OnBackPressed();
            }
        }
    }
}
