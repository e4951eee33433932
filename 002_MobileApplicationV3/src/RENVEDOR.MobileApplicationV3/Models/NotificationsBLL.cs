/*
 * Builds in-app notifications from campground updates and reports how many of each kind to the
 * platform notifier. UpdateNotificationsAsync runs three steps in order: emergency alerts for
 * campgrounds where the user has upcoming reservations, update notices for favorite campgrounds
 * listed in an updates XML file, and a count of stored new push notifications. Notifications are
 * written to preferences even when the user's settings set the returned counts to zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models
{
    public class NotificationsBLL
    {
        private ContentProfile _contentProfile;

        public NotificationsBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _contentProfile = contentProfile;
        }

        /// <summary>
        /// Returns all-zero results when preferences are unavailable. Otherwise each Send method is
        /// called only for a count above zero.
        /// </summary>
        public async Task<NotificationUpdateResults> UpdateNotificationsAsync(INotificationUpdaterFactory notificationUpdaterFactory)
        {
            var updateResults = new NotificationUpdateResults();
            if (!_contentProfile.IsPreferencesAvailable)
            {
                return updateResults;
            }

            updateResults.EmergencyAlerts = await ProcessEmergencyAlertsAsync(notificationUpdaterFactory.GetUpdatedCampgrounds()).ConfigureAwait(false);
            updateResults.CampgroundNotifications = await ProcessFavoriteNotificationsAsync().ConfigureAwait(false);
            // Counts stored Push notifications still marked New. The Alert and Update
            // notifications added in the steps above are not included.
            updateResults.ApplicationNotifications = (await RenvedorApp.Current.Preferences.GetNotificationsAsync().ConfigureAwait(false))
                .Count(n => n.NotificationType == Notification.NotificationTypes.Push && n.Status == Notification.StatusTypes.New);

            if (updateResults.EmergencyAlerts > 0)
            {
                notificationUpdaterFactory.SendAlertNotifications(updateResults.EmergencyAlerts);
            }
            if (updateResults.CampgroundNotifications > 0)
            {
                notificationUpdaterFactory.SendCampgroundNotifications(updateResults.CampgroundNotifications);
            }
            if (updateResults.ApplicationNotifications > 0)
            {
                notificationUpdaterFactory.SendApplicationNotifications(updateResults.ApplicationNotifications);
            }

            return updateResults;
        }

        private async Task<int> ProcessEmergencyAlertsAsync(List<int> campgroundsUpdated)
        {
            var preferences = RenvedorApp.Current.Preferences;
            // Collects campground IDs from every rewards account's upcoming reservations, treating
            // a null reservation list as empty.
            var upcomingCampgroundIds = (await preferences.GetVkrAccountsAsync().ConfigureAwait(false))
                .SelectMany(a => a.UpcomingReservations ?? new List<ReservationDetail>())
                .Select(r => Convert.ToInt32(r.CampgroundID))
                .ToList();

            var emergencyAlerts = 0;
            var campgroundsBLL = new CampgroundsBLL(_contentProfile);
            // Only updated campgrounds with an upcoming reservation are checked: with updated 5,9
            // and upcoming 9,14, only 9 is checked. A null updated list checks nothing.
            foreach (var campgroundId in (campgroundsUpdated ?? new List<int>()).Where(upcomingCampgroundIds.Contains))
            {
                var campground = await campgroundsBLL.GetCampgroundAsync(campgroundId).ConfigureAwait(false);
                // Alerts whose AlertID is already stored are skipped, so repeated runs do not add
                // the same alert twice.
                if (campground != null && !string.IsNullOrEmpty(campground.Alert) && !await preferences.NotificationExistsAsync(campground.AlertID).ConfigureAwait(false))
                {
                    await preferences.AddNotificationAsync(NewNotification(campground, campground.AlertID, campground.Name + " Emergency Alert", campground.Alert, Notification.NotificationTypes.Alert, Notification.UpdateTypes.Campground)).ConfigureAwait(false);
                    emergencyAlerts++;
                }
            }

            // The alerts are stored either way, but the count becomes 0 when
            // ReceiveEmergencyAlerts is false.
            return await preferences.ReceiveEmergencyAlerts().ConfigureAwait(false) ? emergencyAlerts : 0;
        }

        private async Task<int> ProcessFavoriteNotificationsAsync()
        {
            // Without the updates file there is nothing to report, so no notifications are added.
            if (!File.Exists(_contentProfile.CampgroundsUpdatedXmlLocation))
            {
                return 0;
            }

            var preferences = RenvedorApp.Current.Preferences;
            var favorites = await preferences.GetFavoriteCampgroundsAsync().ConfigureAwait(false);
            var campgroundsBLL = new CampgroundsBLL(_contentProfile);
            int events = 0, hotDeals = 0;

            // Groups update elements by their trimmed campgroundid attribute and flags a group
            // when any of its types is Event or HotDeal. For example, types Event, Event and
            // HotDeal for id 7 yield one update for campground 7 with both flags set.
            var campgroundUpdates = XDocument.Load(_contentProfile.CampgroundsUpdatedXmlLocation).Root.Elements("update")
                .GroupBy(u => Convert.ToInt32(u.Attribute("campgroundid").Value.Trim()), u => u.Attribute("type").Value.Trim())
                .Select(g => new CampgroundUpdate { CampgroundID = g.Key, EventsUpdated = g.Contains("Event"), HotDealsUpdated = g.Contains("HotDeal") });

            foreach (var campgroundUpdate in campgroundUpdates)
            {
                if (!favorites.Exists(f => f.CampgroundID == campgroundUpdate.CampgroundID))
                {
                    continue;
                }

                var campground = await campgroundsBLL.GetCampgroundAsync(campgroundUpdate.CampgroundID).ConfigureAwait(false);
                if (campground == null)
                {
                    continue;
                }

                // A notice needs both a flag and live content: events need EventCount above 0, and
                // hot deals need HotDealActiveWebCount above 0. Each notice gets a new GUID as its
                // AlertID, so these are not deduplicated across runs.
                if (campgroundUpdate.EventsUpdated && campground.EventCount > 0)
                {
                    events++;
                    await preferences.AddNotificationAsync(NewNotification(campground, Guid.NewGuid().ToString(), campground.Name + " Events Updated", campground.Name + " has recently updated their events.", Notification.NotificationTypes.Update, Notification.UpdateTypes.Event)).ConfigureAwait(false);
                }

                if (campgroundUpdate.HotDealsUpdated && campground.HotDealActiveWebCount > 0)
                {
                    hotDeals++;
                    await preferences.AddNotificationAsync(NewNotification(campground, Guid.NewGuid().ToString(), campground.Name + " Hot Deals Updated", campground.Name + " has recently updated their hot deals.", Notification.NotificationTypes.Update, Notification.UpdateTypes.HotDeal)).ConfigureAwait(false);
                }
            }

            // Each count is kept only when its own preference is on. For example, 2 events and 1
            // hot deal with only hot deals enabled returns 1.
            return (await preferences.ReceiveFavoriteEventUpdates().ConfigureAwait(false) ? events : 0)
                + (await preferences.ReceiveFavoriteHotDealUpdates().ConfigureAwait(false) ? hotDeals : 0);
        }

        /// <summary>
        /// Every notification built here starts as New and is dated with local time.
        /// </summary>
        private static Notification NewNotification(Campground campground, string alertId, string title, string message, Notification.NotificationTypes notificationType, Notification.UpdateTypes updateType)
        {
            return new Notification
            {
                CampgroundID = campground.CampgroundID,
                AlertID = alertId,
                Title = title,
                Message = message,
                NotificationType = notificationType,
                DateAdded = DateTime.Now,
                Status = Notification.StatusTypes.New,
                UpdateType = updateType
            };
        }
    }
}
