// Stand-in for the accounts and reservations REST API (/api): user profile with rewards accounts, favourites sync, profile photo, site availability;
// and the account web site's pages (/account).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Renvedor.Server
{
    static class AccountService
    {
        static readonly JsonSerializerOptions Pascal = new JsonSerializerOptions { PropertyNamingPolicy = null };
        static readonly Dictionary<string, string> Pages = new Dictionary<string, string> { ["manage"] = "Manage your account", ["register"] = "Create an account",
            ["forgot-password"] = "Reset your password", ["verify-email"] = "Verify your e-mail address" };

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapGet("/api/accounts/{userId}", (HttpContext c, string userId) => Authorized(d, c, userId, u => new { User = User(d, u) }));
            app.MapPost("/api/accounts/{userId}/favorites/sync", (HttpContext c, string userId, [FromBody] int[] ids) => Authorized(d, c, userId, u =>
            {
                u.SetAttributeValue("favorites", string.Join(",", Favorites(u).Concat(ids).Distinct()));
                return new { SyncSuccess = true, FavoriteCampgrounds = Favorites(u).Select(id => new { CampgroundID = id }) };
            }));
            app.MapPost("/api/accounts/{userId}/photo", (HttpContext c, string userId, Dictionary<string, string> body) => Authorized(d, c, userId, u =>
            {
                u.SetAttributeValue("photo", body.GetValueOrDefault("ProfilePhoto"));
                return new { };
            }));

            // The account web site's plain pages, which the app shows in its web view.
            app.MapGet("/account/{page}", (HttpContext c, string page) => Pages.TryGetValue(page, out string sTitle)
                ? Results.Content($"<html><head><title>{sTitle}</title></head><body><h1>{sTitle}</h1><p>{WebUtility.HtmlEncode(c.Request.Query["email"])}</p></body></html>", "text/html")
                : Results.NotFound());

            // Sites of the asked classes that are free for every night of the stay (booked = members' reservations).
            app.MapPost("/api/reservations/search-availability", (Stay s) =>
            {
                int iCampgroundID = s.CampgroundId, iNights = Math.Max(1, s.LengthOfStay);
                DateTime dtIn = DateTime.Parse(s.CheckInDate).Date;
                XElement cg = d.Campground(iCampgroundID);
                var classes = d.CampgroundData.Elements("campground").Where(x => (int)x.Attribute("id") == iCampgroundID).Elements("siteclass").ToList();
                if (cg == null || classes.Count == 0) return Results.Json(new { ErrorMessage = "This campground does not take online reservations.", SearchAvailabilityDetails = new object[0] }, Pascal);
                var asked = s.SiteClassIds ?? new List<int>();
                var bookings = d.Members.Elements("vkraccount").Elements("reservation").Where(x => (int)x.Attribute("campground") == iCampgroundID && (string)x.Attribute("status") != "Cancelled").ToList();
                var details = classes.Where(sc => asked.Count == 0 || asked.Contains((int)sc.Attribute("id"))).Select(sc =>
                {
                    int iFree = Enumerable.Range(0, iNights).Min(n => (int)sc.Attribute("count") - bookings.Count(b => (string)b.Attribute("siteclass") == (string)sc.Attribute("id")
                        && ServerData.Days(b, "arrive") <= dtIn.AddDays(n) && dtIn.AddDays(n) < ServerData.Days(b, "arrive").AddDays((int)b.Attribute("nights"))));
                    return new
                    {
                        SiteClassId = (int)sc.Attribute("id"), SiteClass = (string)sc.Attribute("name"), IsAvailable = iFree > 0, AvailableCount = Math.Max(0, iFree),
                        ErrorMessage = iFree > 0 ? null : "No sites of this type are available for your dates.",
                        ReserveLinkText = "Reserve " + (string)sc.Attribute("name"),
                        ReserveLinkUrl = $"/campgrounds/{(string)cg.Element("alias")}/reserve/?checkin={dtIn:yyyy-MM-dd}&nights={iNights}&siteclass={(int)sc.Attribute("id")}"
                    };
                }).ToList();
                return Results.Json(new { SearchAvailabilityDetails = details }, Pascal);
            });
        }

        /// <summary>The fields of the Forms app's SearchAvailabilityRequest that the search reads.</summary>
        record Stay(int CampgroundId, string CheckInDate, int LengthOfStay, List<int> SiteClassIds);

        static IResult Authorized(ServerData d, HttpContext c, string sUserID, Func<XElement, object> reply)
        {
            if (IdentityService.UserOf(d, c) != sUserID) return Results.Json(new { ErrorMessage = "Not authorized." }, Pascal, statusCode: 401);
            lock (d.Gate) return Results.Json(reply(d.User(sUserID)), Pascal);
        }

        static string[] Numbers(XElement u) => ((string)u.Attribute("vkr") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);

        static IEnumerable<int> Favorites(XElement u) => ((string)u.Attribute("favorites")).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);

        static object User(ServerData d, XElement u)
        {
            var accounts = Numbers(u).Select(n => Vkr(d, d.VkrAccount(n), (string)u.Attribute("id"))).ToList();
            XElement pi = d.VkrAccount(Numbers(u).FirstOrDefault())?.Element("primaryinformation");
            return new
            {
                UserID = (string)u.Attribute("id"), EmailAddress = (string)u.Attribute("email"), FirstName = (string)pi?.Attribute("first"), LastName = (string)pi?.Attribute("last"),
                IsLoggedIn = true, CurrentRewardsAccountID = Numbers(u).FirstOrDefault(), RewardsAccounts = accounts
            };
        }

        /// <summary>A rewards account in the Forms app's VkrAccount JSON shape.</summary>
        static object Vkr(ServerData d, XElement xa, string sUserID)
        {
            DateTime dtExpires = ServerData.Days(xa, "expires");
            return new
            {
                UserID = sUserID, AccountNumber = (string)xa.Attribute("number"), MembershipLevel = (string)xa.Attribute("level"),
                PointsAvailable = (double)xa.Attribute("pointsavailable"), PointsTotal = (double)xa.Attribute("pointsavailable") + (double)xa.Attribute("pointslocked"),
                loyaltyLifetimeEarnedPoints = (double)xa.Attribute("pointsearned"), PointsExpired = (double)xa.Attribute("pointsexpired"),
                PointsLocked = (double)xa.Attribute("pointslocked") > 0, PointsUsed = (double)xa.Attribute("pointsused"), loyaltyTermEarnedPoints = (double)xa.Attribute("pointsterm"),
                Expiration = dtExpires.ToString("MM/yyyy", ServerData.Invariant), ExpirationDate = dtExpires, IsExpired = dtExpires < ServerData.Today,
                PrimaryInformation = ServerData.Holder(xa), Reservations = xa.Elements("reservation").Select(d.Reservation).ToList()
            };
        }
    }
}
