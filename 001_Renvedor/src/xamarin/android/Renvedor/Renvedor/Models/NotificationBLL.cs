/*
 * Turns campground update data and stored reservations into saved notifications, and counts them
 * so push notifications can be sent. UpdateNotifications drives a run. It collects emergency
 * alerts for campgrounds that have upcoming reservations and that the updater factory reports as
 * updated. It also collects event and hot-deal notices for favorite campgrounds flagged in the
 * updates XML file, whose path is copied from the content profile, and counts unread push
 * notifications. It then asks the factory to push each nonzero count. Notifications are stored
 * through a new PreferencesBLL built on the same content profile, and user preferences decide
 * which counts are reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;
using Renvedor.NotificationServices;

namespace Renvedor.Mobile.Models
{
    public class NotificationBLL
    {
        private DeviceProfile _dpProfile;
        private ContentProfile _cpProfile;
        /// <summary>
        /// Path of the campground-updates XML file, copied from the content profile once in each
        /// constructor; later changes to the profile are not seen here.
        /// </summary>
        public string _sCampgroundsUpdatedXmlLocation;

        public NotificationBLL(DeviceProfile dpProfile, ContentProfile cpProfile)
        {
            _dpProfile = dpProfile;
            _cpProfile = cpProfile;
            _sCampgroundsUpdatedXmlLocation = _cpProfile.CampgroundsUpdatedXmlLocation;
        }

        /// <summary>
        /// Builds both profiles from the factories once; every later call reuses these instances.
        /// </summary>
        public NotificationBLL(IDeviceProfileFactory dpProfileFactory, IContentProfileFactory cpProfileFactory)
        {
            this._dpProfile = dpProfileFactory.Construct();
            this._cpProfile = cpProfileFactory.Construct();
            this._sCampgroundsUpdatedXmlLocation = _cpProfile.CampgroundsUpdatedXmlLocation;
        }

        /// <summary>
        /// Creates a service client for this single call and disposes it afterwards, sending the
        /// device profile's API key and device ID with the registration ID and type.
        /// </summary>
        public void RegisterDevice(string sRegistrationID, string sDeviceType)
        {
            using (var svc = new NotificationServices.NotificationServices())
            {
                // The timeout is set before the call so the web request is bounded by the shared
                // content timeout.
                svc.Timeout = AppSettings.WebServiceContentTimeout;
                svc.RegisterDevice(this._dpProfile.ApiKey, this._dpProfile.DeviceID, sRegistrationID, sDeviceType);
            }
        }

        public void UnRegisterDevice(string sRegistrationID, string sDeviceType)
        {
            using (var svc = new NotificationServices.NotificationServices())
            {
                svc.Timeout = AppSettings.WebServiceContentTimeout;
                svc.UnRegisterDevice(this._dpProfile.ApiKey, this._dpProfile.DeviceID, sRegistrationID, sDeviceType);
            }
        }

        /// <summary>
        /// Runs the three collectors in order, then sends pushes. Each collector has already stored
        /// its notifications, so a push for a count reports items that are already saved. Example:
        /// counts 1, 0 and 3 send one alert push and one application push, and no campground push.
        /// </summary>
        public NotificationUpdateResults UpdateNotifications(INotificationUpdaterFactory nufFactory)
        {
            NotificationUpdateResults nuResults = new NotificationUpdateResults();
            
            // The factory's list of updated campground IDs selects which of the user's reserved
            // campgrounds are checked for alerts.
            nuResults.EmergencyAlerts = ProcessEmergencyAlerts(nufFactory.GetUpdatedCampgrounds());
            nuResults.CampgroundNotifications = ProcessFavoriteNotifications();
            nuResults.ApplicationNotifications = ProcessApplicationNotifications();

            //Send push notifications
            if (nuResults.EmergencyAlerts > 0)
            {
                nufFactory.SendAlertNotifications(nuResults.EmergencyAlerts);
            }
            if (nuResults.CampgroundNotifications > 0)
            {
                nufFactory.SendCampgroundNotifications(nuResults.CampgroundNotifications);
            }
            if (nuResults.ApplicationNotifications > 0)
            {
                nufFactory.SendApplicationNotifications(nuResults.ApplicationNotifications);
            }

            return nuResults;
        }

        /// <summary>
        /// Variant that matches upcoming reservations against a list of Campground objects instead
        /// of IDs and sends the alert push itself instead of returning the count.
        /// </summary>
        public void ProcessEmergencyAlerts(INotificationUpdaterFactory nufFactory, List<Campground> lCampgrounds)
        {
            int iEmergencyAlerts = 0;

            if (_cpProfile.IsPreferencesAvailable)
            {
                PreferencesBLL pbll = new PreferencesBLL(_cpProfile);
                UserPreference preferences = pbll.GetUserPreferences();
                List<VkrAccount> lVkrAccounts = pbll.GetVkrAccounts();
                List<ReservationDetail> lUpComing = new List<ReservationDetail>();

                // Keeps the first reservation per CampgroundID across all accounts, so a
                // campground reserved under two accounts is checked only once.
                foreach (VkrAccount account in lVkrAccounts)
                {
                    foreach (ReservationDetail rdDetail in account.UpcomingReservations)
                    {
                        if (!lUpComing.Exists(r => r.CampgroundID == rdDetail.CampgroundID))
                        {
                            lUpComing.Add(rdDetail);
                        }
                    }
                }

                if (lUpComing != null && lUpComing.Count > 0)
                {
                    CampgroundsBLL cbll = new CampgroundsBLL(_cpProfile);
                    Campground cUpComing = null;
                    Notification notification = null;

                    foreach (ReservationDetail rdCampground in lUpComing)
                    {
                        // Reservations with an empty CampgroundID are skipped; the rest are
                        // matched by numeric ID against the campgrounds passed in.
                        if (!String.IsNullOrEmpty(rdCampground.CampgroundID) && lCampgrounds.Exists(r => (Convert.ToInt32(r.CampgroundID) == Convert.ToInt32(rdCampground.CampgroundID))))
                        {
                            cUpComing = cbll.GetCampground(Convert.ToInt32(rdCampground.CampgroundID));

                            // An alert is stored only when the campground has alert text and no
                            // notification with that AlertID exists yet, so the same alert is not
                            // stored twice across runs.
                            if (cUpComing != null && !String.IsNullOrEmpty(cUpComing.Alert) && !pbll.NotificationExists(cUpComing.AlertID))
                            {
                                notification = new Notification();
                                notification.CampgroundID = Convert.ToInt32(cUpComing.CampgroundID);
                                notification.AlertID = cUpComing.AlertID;
                                notification.Title = cUpComing.Name + " Emergency Alert";
                                notification.Message = cUpComing.Alert;
                                notification.NotificationType = Notification.NotificationTypes.Alert;
                                notification.DateAdded = DateTime.Now;
                                notification.Status = Notification.StatusTypes.New;
                                notification.UpdateType = Notification.UpdateTypes.Campground;

                                pbll.AddNotification(notification);
                                iEmergencyAlerts++;
                            }
                        }
                    }
                }

                //If emergency alert notifications aren't enabled, return 0.
                if (!preferences.VkrUpcomingAlertNotifications)
                {
                    // Alerts found above are still stored; a disabled preference only zeroes the
                    // count, so no push is sent for them.
                    iEmergencyAlerts = 0;
                }
            }

            if (iEmergencyAlerts > 0)
            {
                nufFactory.SendAlertNotifications(iEmergencyAlerts);
            }
        }

        /// <summary>
        /// Returns the number of new emergency alerts stored for updated campgrounds that the user
        /// has upcoming reservations at, or 0 when preferences are unavailable or alert
        /// notifications are turned off.
        /// </summary>
        private int ProcessEmergencyAlerts(List<int> lCampgroundsUpdated)
        {
            int iEmergencyAlerts = 0;

            if (this._cpProfile.IsPreferencesAvailable)
            {
                PreferencesBLL pbll = new PreferencesBLL(_cpProfile);
                UserPreference preferences = pbll.GetUserPreferences();
                List<VkrAccount> lVkrAccounts = pbll.GetVkrAccounts();
                List<ReservationDetail> lUpComing = new List<ReservationDetail>();

                foreach (VkrAccount account in lVkrAccounts)
                {
                    foreach (ReservationDetail rdDetail in account.UpcomingReservations)
                    {
                        // CampgroundID is compared as a string here, so only identical text counts
                        // as a duplicate.
                        if (!lUpComing.Exists(r => (r.CampgroundID == rdDetail.CampgroundID)))
                        {
                            lUpComing.Add(rdDetail);
                        }
                    }
                }

                if (lUpComing != null && lUpComing.Count > 0)
                {
                    CampgroundsBLL cbll = new CampgroundsBLL(_cpProfile);
                    Campground cUpComing = null;
                    Notification notification = null;

                    // A null list from the factory means no campground is checked, and the count
                    // stays 0.
                    if (lCampgroundsUpdated != null)
                    {
                        foreach (int iCampgroundID in lCampgroundsUpdated)
                        {
                            // The empty-ID test runs before Convert.ToInt32 inside the lambda, so
                            // reservations with no campground cannot cause a conversion error.
                            if (lUpComing.Exists(r => !String.IsNullOrEmpty(r.CampgroundID) && (Convert.ToInt32(r.CampgroundID) == iCampgroundID)))
                            {
                                cUpComing = cbll.GetCampground(iCampgroundID);

                                // Example: campground 12 is updated, has alert text and an AlertID
                                // not yet stored, so one notification is added and the count
                                // becomes 1; a later run with the same AlertID adds nothing.
                                if (cUpComing != null && !String.IsNullOrEmpty(cUpComing.Alert) && !pbll.NotificationExists(cUpComing.AlertID))
                                {
                                    notification = new Notification();
                                    notification.CampgroundID = iCampgroundID;
                                    notification.AlertID = cUpComing.AlertID;
                                    notification.Title = cUpComing.Name + " Emergency Alert";
                                    notification.Message = cUpComing.Alert;
                                    notification.NotificationType = Notification.NotificationTypes.Alert;
                                    notification.DateAdded = DateTime.Now;
                                    notification.Status = Notification.StatusTypes.New;
                                    notification.UpdateType = Notification.UpdateTypes.Campground;

                                    pbll.AddNotification(notification);
                                    iEmergencyAlerts++;
                                }
                            }
                        }
                    }
                }

                //If emergency alert notifications aren't enabled, return 0.
                if (!preferences.VkrUpcomingAlertNotifications)
                {
                    // The notification stays stored even when the count is zeroed, just as in the
                    // public overload.
                    iEmergencyAlerts = 0;
                }
            }

            return iEmergencyAlerts;
        }

        /// <summary>
        /// Returns how many event and hot-deal notifications were stored for favorite campgrounds
        /// listed in the updates file, counting each kind only if the user enabled it.
        /// </summary>
        private int ProcessFavoriteNotifications()
        {
            int iNotifications = 0;
            int iEvents = 0;
            int iHotDeals = 0;

            if (this._cpProfile.IsPreferencesAvailable)
            {
                //Determine, which campgrounds to notify - favorite campgrounds only
                PreferencesBLL pbll = new PreferencesBLL(_cpProfile);
                List<FavoriteCampground> lFavoriteCampgrounds = pbll.GetFavoriteCampgrounds();
                UserPreference prefUserPreferences = pbll.GetUserPreferences();
                Dictionary<int, CampgroundUpdate> dUpdates = this.GetCampgroundsUpdated();

                CampgroundsBLL cbll = new CampgroundsBLL(_cpProfile);
                List<Campground> lCampgrounds = cbll.GetCampgrounds();

                // Each dictionary value already merges every update entry for one campground, so
                // each favorite campground yields at most one event and one hot-deal notification.
                foreach (CampgroundUpdate cuUpdate in dUpdates.Values)
                {
                    // Only updates for the user's favorite campgrounds produce notifications; the
                    // rest are ignored.
                    if (lFavoriteCampgrounds.Find(c => c.CampgroundID == cuUpdate.CampgroundID) != null)
                    {
                        Campground cCampground = cbll.GetCampground(cuUpdate.CampgroundID);
                        // Updates for campgrounds that cannot be loaded are skipped instead of
                        // failing the whole run.
                        if (cCampground == null) continue;

                        // A flagged events update with no events on the campground produces
                        // nothing.
                        if (cuUpdate.EventsUpdated && cCampground.EventCount > 0)
                        {
                            iEvents++;

                            Notification notification = new Notification();
                            notification.CampgroundID = cuUpdate.CampgroundID;
                            // A fresh GUID as AlertID means nothing deduplicates these notices, so
                            // processing the same updates file again stores them again.
                            notification.AlertID = Guid.NewGuid().ToString();
                            notification.Title = cCampground.Name + " Events Updated";
                            notification.Message = cCampground.Name + " has recently updated their events.";
                            notification.NotificationType = Notification.NotificationTypes.Update;
                            notification.DateAdded = DateTime.Now;
                            notification.Status = Notification.StatusTypes.New;
                            notification.UpdateType = Notification.UpdateTypes.Event;

                            pbll.AddNotification(notification);
                        }
                        // Hot deals need both the update flag and a positive active web count,
                        // mirroring the events rule above.
                        if (cuUpdate.HotDealsUpdated && cCampground.HotDealActiveWebCount > 0)
                        {
                            iHotDeals++;

                            Notification notification = new Notification();
                            notification.CampgroundID = cuUpdate.CampgroundID;
                            notification.AlertID = Guid.NewGuid().ToString();
                            notification.Title = cCampground.Name + " Hot Deals Updated";
                            notification.Message = cCampground.Name + " has recently updated their hot deals.";
                            notification.NotificationType = Notification.NotificationTypes.Update;
                            notification.DateAdded = DateTime.Now;
                            notification.Status = Notification.StatusTypes.New;
                            notification.UpdateType = Notification.UpdateTypes.HotDeal;

                            pbll.AddNotification(notification);
                        }
                    }
                }
                // Notices are stored whatever the preferences are; the preferences only choose
                // which counts are summed. Example: 2 events and 1 hot deal with only hot deals
                // enabled returns 1.
                if (prefUserPreferences.EventNotifications)
                {
                    iNotifications += iEvents;
                }
                if (prefUserPreferences.HotDealNotifications)
                {
                    iNotifications += iHotDeals;
                }
            }

            return iNotifications;
        }

        /// <summary>
        /// Counts stored push notifications that are neither deleted nor viewed; unlike the other
        /// collectors, this does not check IsPreferencesAvailable.
        /// </summary>
        private int ProcessApplicationNotifications()
        {
            PreferencesBLL pbll = new PreferencesBLL(_cpProfile);
            List<Notification> notifications = pbll.GetNotifications().Where(n => n.NotificationType == Notification.NotificationTypes.Push && n.Status != Notification.StatusTypes.Deleted && n.Status != Notification.StatusTypes.Viewed).ToList();

            if (notifications == null)
            {
                return 0;
            }

            return notifications.Count;
        }

        #region UpdateResults Methods

        /// <summary>
        /// Returns null when the updates file does not exist, and the caller treats that as no
        /// updates.
        /// </summary>
        private XDocument GetCampgroundsUpdatedXmlFile()
        {
            XDocument doc = null;

            if (File.Exists(_sCampgroundsUpdatedXmlLocation))
            {
                doc = XDocument.Load(_sCampgroundsUpdatedXmlLocation);
            }

            return doc;
        }

        /// <summary>
        /// Reads the updates file into one CampgroundUpdate per campground ID, setting a flag for
        /// each update type seen; returns an empty dictionary when the file is missing.
        /// </summary>
        public Dictionary<int, CampgroundUpdate> GetCampgroundsUpdated()
        {
            XDocument doc = GetCampgroundsUpdatedXmlFile();
            Dictionary<int, CampgroundUpdate> dUpdates = new Dictionary<int,CampgroundUpdate>();

            if (doc != null)
            {
                // doc.Elements returns the root, so update entries are read only when the root
                // element is named "updates".
                foreach (XElement xUpdate in doc.Elements("updates").Elements("update"))
                {
                    // Missing or non-numeric campgroundid or type attributes throw here, and the
                    // exception is not caught in this method.
                    int iCampgroundID = Convert.ToInt32(xUpdate.Attribute("campgroundid").Value.Trim());
                    string sType = xUpdate.Attribute("type").Value.Trim();

                    CampgroundUpdate cuUpdate = null;
                    // Later entries for the same campground add flags to the existing object.
                    // Example: two entries for 5, typed Event and HotDeal, give one update with
                    // both flags set.
                    if (dUpdates.ContainsKey(iCampgroundID))
                    {
                        cuUpdate = dUpdates[iCampgroundID];
                    }
                    else
                    {
                        cuUpdate = new CampgroundUpdate();
                        cuUpdate.CampgroundID = iCampgroundID;
                    }

                    // Type names must match exactly after trimming; an unknown type still creates
                    // an entry for the campground, but with no flags set.
                    if (sType == "Activity")
                    {
                        cuUpdate.ActivitiesUpdated = true;
                    }
                    else if (sType == "Amenity")
                    {
                        cuUpdate.AmenitiesUpdated = true;
                    }
                    else if (sType == "Attraction")
                    {
                        cuUpdate.AttractionsUpdated = true;
                    }
                    else if (sType == "HotDeal")
                    {
                        cuUpdate.HotDealsUpdated = true;
                    }
                    else if (sType == "Event")
                    {
                        cuUpdate.EventsUpdated = true;
                    }

                    dUpdates[iCampgroundID] = cuUpdate;
                }
            }

            return dUpdates;
        }

        /// <summary>
        /// Stores a notification built elsewhere; if its type is Push and it is not viewed or
        /// deleted, ProcessApplicationNotifications will count it.
        /// </summary>
        public void AddPushNotification(Notification nNotification)
        {
            PreferencesBLL pbll = new PreferencesBLL(_cpProfile);
            pbll.AddNotification(nNotification);
        }

        #endregion UpdateResults Methods
    }
}
