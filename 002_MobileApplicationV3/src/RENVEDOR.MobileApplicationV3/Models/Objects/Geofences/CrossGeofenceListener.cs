/*
 * Receives geofence plugin callbacks and acts only when a region is entered; every other callback
 * is empty. On entry it treats the region identifier as a campground id and loads that campground.
 * If the user has no notification preference for it, the handler stores a notification in the
 * app's preferences and schedules a local alert inviting the user to subscribe.
 */
using Renvedor.MobileApplicationV3.Resx;
using Plugin.Geofence;
using System;

namespace Renvedor.MobileApplicationV3.Models.Objects.Geofences
{
    public class CrossGeofenceListener : IGeofenceListener
    {
        public void OnMonitoringStarted(string region)
        {
        }

        public void OnMonitoringStopped()
        {
        }

        public void OnMonitoringStopped(string identifier)
        {
        }

        public void OnError(string error)
        {
        }

        public void OnAppStarted()
        {
        }
        public async void OnRegionStateChanged(GeofenceResult result)
        {
            // Every await sits inside this try, so a failed lookup or save is caught and discarded
            // and the handler ends without any notification.
            try
            {
                if (result.Transition == GeofenceTransition.Entered)
                {
                    // The profiles are read from the running app at callback time rather than held
                    // by the listener.
                    var contentProfile = RenvedorApp.Current.GetContentProfile();

                    var campgroundBLL = new CampgroundsBLL(contentProfile);
                    // RegionId is the UniqueId the region was registered with. A null campground
                    // ends the handler with nothing shown.
                    var campground = await campgroundBLL.GetCampgroundAsync(result.RegionId);
                    if (campground != null)
                    {
                        var pushNotificationsBLL = new PushNotificationsBLL(RenvedorApp.Current.GetDeviceProfile(), contentProfile);
                        var preference = await pushNotificationsBLL.GetNotificationPreferenceAsync(campground.CampgroundID);
                        // A missing preference, or one whose CampgroundID is 0, counts as not
                        // subscribed. Any other preference suppresses the notification.
                        if (preference == null || preference.CampgroundID == 0)
                        {
                            // The stored record gets a fresh GUID, the current local time and New
                            // status, and it carries the same title and formatted message that the
                            // scheduled alert reuses.
                            await RenvedorApp.Current.Preferences.AddNotificationAsync(new Notification()
                            {
                                AlertID = Guid.NewGuid().ToString(),
                                Title = AppResources._renvedor_full,
                                Message = string.Format(AppResources.Notification_Subscribe_Message, campground.Name),
                                DateAdded = DateTime.Now,
                                Status = Notification.StatusTypes.New,
                                CampgroundID = campground.CampgroundID
                            });
                            // Scheduled only after the record is stored. If storing throws,
                            // control jumps to the catch and no alert is scheduled.
                            RenvedorApp.Current.NotificationManager.ScheduleNotification(AppResources._renvedor_full, string.Format(AppResources.Notification_Subscribe_Message, campground.Name));
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        public void OnLocationChanged(GeofenceLocation location)
        {
        }
    }
}
