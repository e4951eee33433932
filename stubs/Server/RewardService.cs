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
            XElement pi = xa.Element("primaryinformation");
            DateTime dtExpires = ServerData.Days(xa, "expires");
            var stays = xa.Elements("reservation").Where(r => (string)r.Attribute("status") != "Cancelled").ToList();
            XElement Stays(string sName, bool bUpcoming) => new XElement(sName, stays
                .Where(r => ServerData.Days(r, "arrive") >= ServerData.Today == bUpcoming)
                .Select(r => new XElement("ReservationDetail",
                    new XElement("Adults", (int)r.Attribute("adults")), new XElement("ArrivalDate", ServerData.Days(r, "arrive")),
                    new XElement("DepartDate", ServerData.Days(r, "arrive").AddDays((int)r.Attribute("nights"))),
                    new XElement("CampgroundID", (string)r.Attribute("campground")), new XElement("Children", (int)r.Attribute("children")),
                    new XElement("ExternalRef", (string)r.Attribute("number")), new XElement("CampgroundName", (string)d.Campground((int)r.Attribute("campground"))?.Element("name")),
                    new XElement("Nights", (int)r.Attribute("nights")), new XElement("PointsEarned", (int)r.Attribute("points")), new XElement("Status", (string)r.Attribute("status")))));
            string P(string n) => (string)pi.Attribute(n) ?? "";
            return new XElement("VkrMember",
                new XElement("CardNumber", (string)xa.Attribute("number")), new XElement("Expiration", dtExpires.ToString("MM/yyyy", ServerData.Us)),
                new XElement("ExpirationDate", dtExpires), new XElement("IsExpired", ServerData.Bool(dtExpires < ServerData.Today)),
                new XElement("MembershipLevel", (string)xa.Attribute("level")),
                new XElement("MostRecentStayArrivalDate", stays.Select(r => ServerData.Days(r, "arrive")).Where(t => t < ServerData.Today).OrderBy(t => t).Select(t => t.ToString("MM/dd/yyyy", ServerData.Us)).LastOrDefault() ?? ""),
                new XElement("PointsAvailable", (string)xa.Attribute("pointsavailable")), new XElement("PointsEarned", (string)xa.Attribute("pointsearned")),
                new XElement("PointsExpired", (string)xa.Attribute("pointsexpired")), new XElement("PointsLocked", (string)xa.Attribute("pointslocked")),
                new XElement("PointsUsed", (string)xa.Attribute("pointsused")), new XElement("Source", (string)xa.Attribute("source")),
                new XElement("PrimaryInformation",
                    new XElement("PrefixString", P("prefix")), new XElement("FirstName", P("first")), new XElement("MiddleName", P("middle")), new XElement("LastName", P("last")),
                    new XElement("Suffix", P("suffix")), new XElement("AddressType", P("addresstype")), new XElement("AddressLine1", P("address1")),
                    new XElement("AddressLine2", P("address2")), new XElement("AddressLine3", P("address3")), new XElement("City", P("city")),
                    new XElement("StateProvince", P("state")), new XElement("StateProvinceCode", P("statecode")), new XElement("PostalCode", P("postalcode")),
                    new XElement("Country", P("country")), new XElement("CountryCode", P("countrycode")), new XElement("EmailType", P("emailtype")),
                    new XElement("EmailAddress", P("email")), new XElement("PhoneNumberType", P("phonetype")), new XElement("PhoneNumber", P("phone"))),
                Stays("RecentReservations", false), Stays("UpcomingReservations", true));
        }
    }
}
