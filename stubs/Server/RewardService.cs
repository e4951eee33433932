// Stand-in for the Value Kard Rewards services: member login (RewardServices.asmx) and the exclusive-savings partner feed.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class RewardService
    {
        static readonly XNamespace Ns = "http://m.campground-club.example/vkrmember/";

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapMethods("/RewardServices.asmx/VkrMemberLogin", ServerData.Verbs, async (HttpContext c) =>
            {
                var a = await ServerData.Args(c);
                XElement xeAccount = d.VkrAccount(a("sAccountNumber"));
                string sError = xeAccount == null ? "The Value Kard Rewards number was not found."
                    : (string)xeAccount.Attribute("password") != a("sPassword") ? "The password is incorrect for this Value Kard Rewards number." : null;
                return ServerData.Xml(ServerData.E(Ns, "VkrMemberResult", sError != null ? new XElement("ErrorMessage", sError) : Member(d, xeAccount)));
            });

            app.MapGet("/api/exclusivesavings", () => ServerData.Xml(d.Partners));
        }

        static XElement Member(ServerData d, XElement xa)
        {
            DateTime dtExpires = ServerData.Days(xa, "expires");
            var stays = xa.Elements("reservation").Where(r => (string)r.Attribute("status") != "Cancelled").ToList();
            XElement Stays(string sName, bool bUpcoming) => new XElement(sName, xa.Elements("reservation").Where(r => ServerData.Days(r, "arrive") >= ServerData.Today == bUpcoming)
                .Select(r => new XElement("ReservationDetail", d.Reservation(r).Select(f => new XElement(f.Key, f.Value)))));
            return new XElement("VkrMember",
                new XElement("CardNumber", (string)xa.Attribute("number")), new XElement("Expiration", dtExpires.ToString("MM/yyyy", ServerData.Invariant)),
                new XElement("ExpirationDate", dtExpires), new XElement("IsExpired", ServerData.Bool(dtExpires < ServerData.Today)),
                new XElement("MembershipLevel", (string)xa.Attribute("level")),
                new XElement("MostRecentStayArrivalDate", stays.Select(r => ServerData.Days(r, "arrive")).Where(t => t < ServerData.Today).OrderBy(t => t).Select(t => t.ToString("MM/dd/yyyy", ServerData.Invariant)).LastOrDefault() ?? ""),
                new XElement("PointsAvailable", (string)xa.Attribute("pointsavailable")), new XElement("PointsEarned", (string)xa.Attribute("pointsearned")),
                new XElement("PointsExpired", (string)xa.Attribute("pointsexpired")), new XElement("PointsLocked", (string)xa.Attribute("pointslocked")),
                new XElement("PointsUsed", (string)xa.Attribute("pointsused")), new XElement("Source", (string)xa.Attribute("source")),
                new XElement("PrimaryInformation", ServerData.Holder(xa).Select(f => new XElement(f.Key, f.Value))),
                Stays("RecentReservations", false), Stays("UpcomingReservations", true));
        }
    }
}
