// Stand-in for the accounts and reservations REST API (/api): user profile with rewards accounts, favourites, profile photo, site availability, express arrival.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class AccountService
    {
        static readonly JsonSerializerOptions Pascal = new JsonSerializerOptions { PropertyNamingPolicy = null };

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapGet("/api/accounts/{userId}", (HttpContext c, string userId) => Authorized(d, c, userId, u => new { User = User(d, u) }));
            app.MapGet("/api/accounts/{userId}/vkraccounts", (HttpContext c, string userId) => Authorized(d, c, userId, u => new
            {
                VkrAccounts = Numbers(u).Select(n => new { VkrAccountID = n, VkrAccountNumber = n, UserID = userId, PrimaryContactUserID = userId })
            }));
            app.MapGet("/api/accounts/{userId}/rewards/{accountNumber}", (HttpContext c, string userId, string accountNumber) => Authorized(d, c, userId, u =>
                Numbers(u).Contains(accountNumber, StringComparer.OrdinalIgnoreCase) ? new { VkrMemberInfo = Vkr(d, d.VkrAccount(accountNumber), userId) }
                : (object)new { ErrorMessage = "The rewards account is not linked to this user." }));
            app.MapGet("/api/accounts/{userId}/favorites", (HttpContext c, string userId) => Authorized(d, c, userId, u => new { FavoriteCampgrounds = Favorites(u) }));
            app.MapPost("/api/accounts/{userId}/favorites/{campgroundId:int}", (HttpContext c, string userId, int campgroundId) => Authorized(d, c, userId, u =>
            {
                SetFavorites(u, FavoriteIDs(u).Select(f => f.CampgroundID).Append(campgroundId));
                return new { ProfileFavoriteCampground = new { UserID = userId, CampgroundID = campgroundId } };
            }));
            app.MapDelete("/api/accounts/{userId}/favorites/{campgroundId:int}", (HttpContext c, string userId, int campgroundId) => Authorized(d, c, userId, u =>
            {
                bool bFound = FavoriteIDs(u).Any(f => f.CampgroundID == campgroundId);
                SetFavorites(u, FavoriteIDs(u).Select(f => f.CampgroundID).Where(id => id != campgroundId));
                return new { RemoveSuccess = bFound };
            }));
            app.MapPost("/api/accounts/{userId}/favorites/sync", async (HttpContext c, string userId) =>
            {
                int[] ids = await JsonSerializer.DeserializeAsync<int[]>(c.Request.Body) ?? new int[0];
                return Authorized(d, c, userId, u =>
                {
                    SetFavorites(u, FavoriteIDs(u).Select(f => f.CampgroundID).Concat(ids));
                    return new { SyncSuccess = true, FavoriteCampgrounds = Favorites(u) };
                });
            });
            app.MapPost("/api/accounts/{userId}/photo", async (HttpContext c, string userId) =>
            {
                var body = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(c.Request.Body);
                return Authorized(d, c, userId, u =>
                {
                    u.SetAttributeValue("photo", body.GetValueOrDefault("ProfilePhoto"));
                    return new { };
                });
            });

            // Sites of the asked classes that are free for every night of the stay (booked = members' reservations).
            app.MapPost("/api/reservations/search-availability", async (HttpContext c) =>
            {
                using JsonDocument jd = await JsonDocument.ParseAsync(c.Request.Body);
                JsonElement r = jd.RootElement;
                JsonElement J(string n) => r.EnumerateObject().FirstOrDefault(p => p.Name.Equals(n, StringComparison.OrdinalIgnoreCase)).Value;
                int iCampgroundID = J("CampgroundId").GetInt32(), iNights = Math.Max(1, J("LengthOfStay").GetInt32());
                DateTime dtIn = DateTime.Parse(J("CheckInDate").GetString()).Date;
                XElement cg = d.Campground(iCampgroundID);
                var classes = d.CampgroundData.Elements("campground").Where(x => (int)x.Attribute("id") == iCampgroundID).Elements("siteclass").ToList();
                if (cg == null || classes.Count == 0) return Results.Json(new { ErrorMessage = "This campground does not take online reservations.", SearchAvailabilityDetails = new object[0] }, Pascal);
                var asked = J("SiteClassIds").ValueKind == JsonValueKind.Array ? J("SiteClassIds").EnumerateArray().Select(x => x.GetInt32()).ToList() : new List<int>();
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
                        ReserveLinkUrl = $"{c.Request.Scheme}://{c.Request.Host}/campgrounds/{(string)cg.Element("alias")}/reserve/?checkin={dtIn:yyyy-MM-dd}&nights={iNights}&siteclass={(int)sc.Attribute("id")}"
                    };
                }).ToList();
                return Results.Json(new { SearchAvailabilityDetails = details }, Pascal);
            });

            app.MapGet("/api/reservations/{reservationNumber}/express-arrival", (string reservationNumber) =>
            {
                XElement b = d.Members.Elements("vkraccount").Elements("reservation").FirstOrDefault(x => (string)x.Attribute("number") == reservationNumber);
                if (b == null) return Results.NotFound();
                int iDaysAway = (ServerData.Days(b, "arrive") - ServerData.Today).Days;
                bool bConfirmed = (string)b.Attribute("status") == "Confirmed";
                return Results.Json(new
                {
                    IsAvailable = bConfirmed && iDaysAway >= 0, CanCheckIn = bConfirmed && iDaysAway >= 0 && iDaysAway <= 7,
                    LastName = (string)b.Parent.Element("primaryinformation").Attribute("last"), SecurityKey = (reservationNumber.Sum(ch => ch) * 7919 % 100000).ToString("D5"),
                    ReservationID = reservationNumber, ArrivalDate = ServerData.Days(b, "arrive"),
                    PreCheckInError = iDaysAway > 7 ? "Express check-in opens 7 days before arrival." : null, ReservationStatus = (string)b.Attribute("status")
                }, Pascal);
            });
        }

        static IResult Authorized(ServerData d, HttpContext c, string sUserID, Func<XElement, object> reply)
        {
            if (IdentityService.UserOf(d, c) != sUserID) return Results.Json(new { ErrorMessage = "Not authorized." }, Pascal, statusCode: 401);
            lock (d.Gate) return Results.Json(reply(d.User(sUserID)), Pascal);
        }

        static string[] Numbers(XElement u) => ((string)u.Attribute("vkr") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);

        static List<(int CampgroundID, string UserID)> FavoriteIDs(XElement u) => ((string)u.Attribute("favorites") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(s => (int.Parse(s), (string)u.Attribute("id"))).ToList();

        static List<object> Favorites(XElement u) => FavoriteIDs(u).Select(f => (object)new { f.CampgroundID, f.UserID }).ToList();

        static void SetFavorites(XElement u, IEnumerable<int> ids) => u.SetAttributeValue("favorites", string.Join(",", ids.Distinct()));

        static object User(ServerData d, XElement u)
        {
            var accounts = Numbers(u).Select(n => Vkr(d, d.VkrAccount(n), (string)u.Attribute("id"))).ToList();
            XElement pi = d.VkrAccount(Numbers(u).FirstOrDefault())?.Element("primaryinformation");
            return new
            {
                UserID = (string)u.Attribute("id"), EmailAddress = (string)u.Attribute("email"), FirstName = (string)pi?.Attribute("first"), LastName = (string)pi?.Attribute("last"),
                ProfilePhoto = (string)u.Attribute("photo"), IsLoggedIn = true, CurrentRewardsAccountID = Numbers(u).FirstOrDefault(), RewardsAccounts = accounts
            };
        }

        /// <summary>A rewards account in the Forms app's VkrAccount JSON shape.</summary>
        static object Vkr(ServerData d, XElement xa, string sUserID)
        {
            XElement pi = xa.Element("primaryinformation");
            DateTime dtExpires = ServerData.Days(xa, "expires");
            string P(string n) => (string)pi.Attribute(n) ?? "";
            return new
            {
                UserID = sUserID, AccountNumber = (string)xa.Attribute("number"), MembershipLevel = (string)xa.Attribute("level"),
                PointsAvailable = (double)xa.Attribute("pointsavailable"), PointsTotal = (double)xa.Attribute("pointsavailable") + (double)xa.Attribute("pointslocked"),
                loyaltyLifetimeEarnedPoints = (double)xa.Attribute("pointsearned"), PointsExpired = (double)xa.Attribute("pointsexpired"),
                PointsLocked = (double)xa.Attribute("pointslocked") > 0, PointsUsed = (double)xa.Attribute("pointsused"), loyaltyTermEarnedPoints = (double)xa.Attribute("pointsterm"),
                Expiration = dtExpires.ToString("MM/yyyy", ServerData.Us), ExpirationDate = dtExpires, IsExpired = dtExpires < ServerData.Today,
                PrimaryInformation = new
                {
                    PrefixString = P("prefix"), FirstName = P("first"), MiddleName = P("middle"), LastName = P("last"), Suffix = P("suffix"), AddressType = P("addresstype"),
                    AddressLine1 = P("address1"), AddressLine2 = P("address2"), AddressLine3 = P("address3"), City = P("city"), StateProvince = P("state"),
                    StateProvinceCode = P("statecode"), PostalCode = P("postalcode"), Country = P("country"), CountryCode = P("countrycode"), EmailType = P("emailtype"),
                    EmailAddress = P("email"), PhoneNumberType = P("phonetype"), PhoneNumber = P("phone")
                },
                Reservations = xa.Elements("reservation").Select(r =>
                {
                    XElement cg = d.Campground((int)r.Attribute("campground"));
                    return new
                    {
                        Alias = (string)cg?.Element("alias"), CampgroundName = (string)cg?.Element("name"), ReservationNumber = (string)r.Attribute("number"),
                        ArrivalDate = ServerData.Days(r, "arrive"), DepartDate = ServerData.Days(r, "arrive").AddDays((int)r.Attribute("nights")),
                        Nights = (int)r.Attribute("nights"), Status = (string)r.Attribute("status"), Adults = (int)r.Attribute("adults"), Children = (int)r.Attribute("children"),
                        ExternalRef = (string)r.Attribute("number"), PointsEarned = (int)r.Attribute("points"), SiteNumber = (string)r.Attribute("site"),
                        CampgroundAddress = cg == null ? null : $"{(string)cg.Element("address")}, {(string)cg.Element("city")}, {(string)cg.Element("stateprovincecode")}",
                        Cancelled = (string)r.Attribute("status") == "Cancelled", CampgroundID = (string)r.Attribute("campground")
                    };
                }).ToList()
            };
        }
    }
}
