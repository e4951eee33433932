/*
 * Sends analytics events through a single Google Analytics tracker shared by every instance.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Analytics;
using Renvedor.MobileApplicationV3.Models;

[assembly: Xamarin.Forms.Dependency(typeof(Renvedor.MobileApplicationV3.Droid.EventTrackerDroid))]
namespace Renvedor.MobileApplicationV3.Droid
{
    public class EventTrackerDroid : IEventTracker
    {
        private static Tracker _tracker;

        /// <summary>
        /// The tracker is created on first use and then reused.
        /// </summary>
        private static Tracker AnalyticsTracker => _tracker ?? (_tracker = GoogleAnalytics.GetInstance(Android.App.Application.Context).NewTracker("RENVEDOR Forms Android"));

        public void SendEvent(string eventId)
        {
            SendEvent(eventId, (IDictionary<string, string>)null);
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            // A dictionary {a:1, b:2} becomes the label "a=1&b=2" under category "app"; keys and
            // values are joined as they are, without escaping.
            SendEvent("app", eventId, parameters == null ? null : string.Join("&", parameters.Select(p => p.Key + "=" + p.Value)));
        }

        public void SendEvent(string category, string action, string label)
        {
            // The label may be null, as the one-argument overload passes.
            AnalyticsTracker.Send(new HitBuilders.EventBuilder()
                .SetCategory(category)
                .SetAction(action)
                .SetLabel(label)
                .Build());
        }
    }
}
