/*
 * Sends page-load and information events through a platform IEventTracker. The tracker is resolved
 * from DependencyService on first use and cached in a static field that both methods share. Each
 * event carries the device id, the user id and a UTC tick timestamp.
 */
using Renvedor.MobileApplicationV3.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Helpers
{
    class AnalyticsHelper
    {

        private static IEventTracker _eventTracker;

        public AnalyticsHelper()
        {

        }

        public static void AddPageLoadEvent(string pageName, string deviceId, string userId)
        {
            if (_eventTracker == null)
            {

                _eventTracker = DependencyService.Get<IEventTracker>();
            }

            // The device id falls back to the stored device profile's id and then to an empty
            // string. userId is sent as given. The timestamp is UtcNow ticks (100-nanosecond
            // intervals) as a decimal string.
            _eventTracker.SendEvent("page_loaded", new Dictionary<string, string>
            {
                {"page", pageName },
                {"device_id", deviceId ?? RenvedorApp.Current.GetDeviceProfile().DeviceID ?? ""},
                {"user_id", userId },
                {"timestamp", DateTime.UtcNow.Ticks.ToString() }

            });
        }

        public static void AddInfoEvent(string infoString, string deviceId, string userId)
        {
            if (_eventTracker == null)
            {

                _eventTracker = DependencyService.Get<IEventTracker>();
            }

            // The payload matches the page-load event, except that the text goes under the key
            // Information instead of page.
            _eventTracker.SendEvent("app_information", new Dictionary<string, string>
            {
                {"Information", infoString },
                {"device_id", deviceId ?? RenvedorApp.Current.GetDeviceProfile().DeviceID ?? ""},
                {"user_id", userId },
                {"timestamp", DateTime.UtcNow.Ticks.ToString()}

            });
        }

    }
}
