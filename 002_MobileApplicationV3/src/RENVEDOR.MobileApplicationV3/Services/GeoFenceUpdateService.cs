/*
 * A periodic background task that refreshes nearby geofences. StartJob reads the device and
 * content profiles and uses stored preferences and the Wi-Fi state to decide whether updating is
 * allowed. When location permission is granted, it refreshes the device location and initializes
 * geofences around the stored nearby coordinates. GeofencesUpdating stays raised while the refresh
 * runs, and a delayed side task reads it to decide whether to fire BeginUpdate.
 */
using Matcha.BackgroundService;
using Xamarin.Essentials;
using Renvedor.MobileApplicationV3.Resx;
using System;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models;
using Plugin.Geofence;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Services
{
    public class GeoFenceUpdateService : IPeriodicTask
    {
        private readonly string _logTag = "GeoFenceUpdateService";

        /// <summary>
        /// Starts as an empty delegate, so the event is never null even without subscribers.
        /// </summary>
        public event EventHandler<UpdatingEventArgs> BeginUpdate = delegate{};

        public event EventHandler<UpdatingEventArgs> EndUpdate = delegate{};
        protected bool _updating;

        /// <summary>
        /// Set to true before the refresh and cleared in finally, so it also drops when the refresh
        /// throws.
        /// </summary>
        public bool GeofencesUpdating { get; set; }

        public GeoFenceUpdateService(int minutes)
        {
            // For example, 15 minutes gives a 15-minute period.
            Interval = TimeSpan.FromMinutes(minutes);
        }

        public TimeSpan Interval
        {
            get; set;
        }

        public async Task<bool> StartJob()
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            var dataService = new ContentBLL(deviceProfile, contentProfile);

            var canUpdateData = false;
            // Without available preferences, canUpdateData stays false and the job only returns
            // true.
            if (contentProfile.IsPreferencesAvailable)
            {
                RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);
                // With the Wi-Fi-only preference, an update needs an active Wi-Fi connection;
                // otherwise any connection is allowed.
                if (await RenvedorApp.Current.Preferences.WifiOnlyUpdates())
                {
                    if (deviceProfile.IsWifiConnected)
                    {
                        canUpdateData = true;
                    }
                }
                else
                {
                    canUpdateData = true;
                }
            }

            if (canUpdateData)
            {
                GeofencesUpdating = true;
                // After sleeping one second, this raises BeginUpdate only if the refresh is still
                // running, so a refresh that finishes within a second raises none.
                var update = new Task(() =>
                {
                    System.Threading.Thread.Sleep(1000);
                    if (GeofencesUpdating)
                    {
                        BeginUpdate?.Invoke(this, new UpdatingEventArgs()
                        {
                            Message = "Geofences Updated",
                            Success = true
                        });
                    }
                });
                update.Start();
                try
                {
                    var geofencesBLL = new GeofencesBLL(deviceProfile, contentProfile);
                    var locationPermissionStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationAlways>();

                    // Any status other than Granted skips the refresh without raising an event.
                    if (locationPermissionStatus == PermissionStatus.Granted)
                    {
                        await RenvedorApp.Current.AttemptToUpdateLocationAsync(deviceProfile, contentProfile, false);

                        var coords = await RenvedorApp.Current.Preferences.LocationNearbyLatLong();
                        // A zero latitude or longitude counts as no stored location, so geofences
                        // are initialized only when both are nonzero.
                        if ((coords != null && coords.Latitude != 0) && (coords != null && coords.Longitude != 0))
                        {
                            await geofencesBLL.InitializeNearbyGeofenceLocations(GeofenceApiBLL.GeofenceType.All,
                                                                                                    coords.Latitude,
                                                                                                    coords.Longitude);
                        }
                    }
                }
                catch (Exception)
                {
                    // Exceptions are swallowed here; EndUpdate fires only on this failure path,
                    // with Success false.
                    EndUpdate?.Invoke(this, new UpdatingEventArgs()
                    {
                        Message = "Geofences Update Failed",
                        Success = false
                    });
                }
                finally
                {
                    GeofencesUpdating = false;
                }
            }

            // Returns true whether or not anything was updated.
            return true;
        }
    }
}
