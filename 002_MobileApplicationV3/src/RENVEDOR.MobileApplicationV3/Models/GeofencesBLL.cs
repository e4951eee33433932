/*
 * Fetches geofence locations near a coordinate from the geofence web service and registers them
 * with the geofence plugin for monitoring. InitializeNearbyGeofenceLocations drives the flow. It
 * asks GetGeofenceLocations for a list of size 100, runs a non-null response through
 * ConvertGeofenceLocations, and passes the resulting regions to
 * CrossGeofence.Current.StartMonitoring. The device profile kept from the constructor is handed to
 * the service client on every fetch.
 */
using Renvedor.MobileApplicationV3.Models.Objects;
using Renvedor.MobileApplicationV3.Models.Rest.Response.Geofence;
using Plugin.Geofence;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public class GeofencesBLL
    {
        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;

        public GeofencesBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;
        }

        public async Task InitializeNearbyGeofenceLocations(GeofenceApiBLL.GeofenceType geofenceType,double latitude,double longitude)
        {
            // The list size is fixed at 100 here, while other callers of GetGeofenceLocations may
            // pass their own size or null.
            GetGeofenceLocationsResponse getGeofenceLocationsResponse = await GetGeofenceLocations(geofenceType, latitude, longitude, 100);

            // A null response means StartMonitoring is not called at all by this method.
            if (getGeofenceLocationsResponse != null)
            {
                CrossGeofence.Current.StartMonitoring(ConvertGeofenceLocations(getGeofenceLocationsResponse));
            }
        }

        public async Task<GetGeofenceLocationsResponse> GetGeofenceLocations(GeofenceApiBLL.GeofenceType geofenceType,
                                                                                double latitude,
                                                                                double longitude,
                                                                                Int32? listSize)
        {
            // A new service client is built on every call from the stored device profile and the
            // configured base URL, with null as its second argument.
            var geofencingService = new GeofenceApiBLL(_deviceProfile, null, AppSettings.GeofenceServicesBaseUrl);
            return await geofencingService.GetGeofenceLocations(geofenceType, latitude, longitude, listSize);
        }

        public List<GeofenceCircularRegion> ConvertGeofenceLocations(GetGeofenceLocationsResponse response)
        {
            var geofences = new List<GeofenceCircularRegion>();

            if (response != null)
            {
                // A null result list yields an empty list, and InitializeNearbyGeofenceLocations
                // still passes that empty list to StartMonitoring.
                if (response.GetGeofenceLocationsResult.GeofenceResult != null)
                {
                    foreach (var geofenceResult in response.GetGeofenceLocationsResult.GeofenceResult)
                    {
                        // Entries with a null, empty or whitespace UniqueId are dropped, because
                        // that id becomes the region identifier reported back on transitions.
                        if (!String.IsNullOrWhiteSpace(geofenceResult.UniqueId))
                        {
                            // Coordinates and radius come straight from the service entry, while
                            // the eight boolean flags are identical for every region.
                            geofences.Add(new GeofenceCircularRegion(geofenceResult.UniqueId,
                                                                                    geofenceResult.Lat,
                                                                                    geofenceResult.Lon,
                                                                                    geofenceResult.Radius,
                                                                                    true,
                                                                                    true,
                                                                                    false,
                                                                                    false,
                                                                                    true,
                                                                                    true,
                                                                                    true,
                                                                                    true));
                        }
                    }
                }
            }

            return geofences;
        }

    }
}
