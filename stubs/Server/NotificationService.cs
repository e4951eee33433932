// Stand-in for the push-notification service (NotificationServices.asmx): device registrations and campground notification preferences.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class NotificationService
    {
        static readonly XNamespace Ns = "http://api.campground-service.example/";

        public static void Map(WebApplication app, ServerData d)
        {
            // SOAP 1.1: AddNotificationPreference / UpdateNotificationPreference (both carry an oPref).
            app.MapPost("/NotificationServices.asmx", async (HttpContext c) =>
            {
                XElement xeCall = await ServerData.SoapBody(c);
                XElement xePref = xeCall.Elements().First(e => e.Name.LocalName == "oPref");
                string V(string n) => (string)xePref.Elements().FirstOrDefault(e => e.Name.LocalName == n);
                lock (d.Gate)
                {
                    Preferences(d, V("SubscriberID"))[int.Parse(V("CampgroundID"))] =
                        Preference(V("SubscriberID"), V("CampgroundID"), V("SubscriptionType"), V("DeviceType"));
                }
                return ServerData.Soap(new XElement(Ns + (xeCall.Name.LocalName + "Response")));
            });

            app.MapMethods("/NotificationServices.asmx/{op}", ServerData.Verbs, async (HttpContext c, string op) =>
            {
                var a = await ServerData.Args(c);
                int.TryParse(a("iCampgroundID"), out int iCampgroundID);
                lock (d.Gate)
                {
                    switch (op)
                    {
                        case "DeleteAllNotificationPreferences":
                            Preferences(d, a("sUserID")).Clear();
                            break;
                        case "DeleteNotificationPreference":
                            Preferences(d, a("sUserID")).Remove(iCampgroundID);
                            break;
                        case "UpdateAllNotificationPreferences":
                            foreach (XElement xe in Preferences(d, a("sMobileID")).Values) xe.SetElementValue(Ns + "SubscriptionType", a("sSubscriptionType"));
                            break;
                        case "GetNotificationPreference":
                            Preferences(d, a("sUserID")).TryGetValue(iCampgroundID, out XElement xePref);
                            return ServerData.Xml(new XElement(Ns + "GetNotificationPreferenceResponse", xePref?.Elements()));
                        case "GetNotificationPreferences":
                            return ServerData.Xml(new XElement(Ns + "GetNotificationPreferencesResponse",
                                new XElement(Ns + "NotificationPreferences", Preferences(d, a("sUserID")).Values.Select(x => new XElement(x)))));
                        case "RegisterDevice":
                            d.Devices[a("sMobileID")] = a("sRegistrationID");
                            break;
                        case "UnRegisterDevice":
                            d.Devices.Remove(a("sMobileID"));
                            break;
                        default:
                            return Results.NotFound();
                    }
                }
                return ServerData.Xml(new XElement(Ns + (op + "Response")));
            });
        }

        static Dictionary<int, XElement> Preferences(ServerData d, string sSubscriberID)
        {
            if (!d.NotificationPreferences.TryGetValue(sSubscriberID ?? "", out var dict)) d.NotificationPreferences[sSubscriberID ?? ""] = dict = new Dictionary<int, XElement>();
            return dict;
        }

        static XElement Preference(string sSubscriber, string sCampground, string sType, string sDevice) =>
            ServerData.E(Ns, "NotificationPreference", new XElement("SubscriberID", sSubscriber), new XElement("CampgroundID", sCampground),
                new XElement("SubscriptionType", sType), new XElement("DeviceType", sDevice));
    }
}
