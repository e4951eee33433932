// Stand-in for the ObveTia offers service (ObveTiaServices.asmx): categories, merchants, coupons, redeem tokens and counted redemptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class ObveTiaService
    {
        static readonly XNamespace Ns = "http://obvetia.com/";

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapMethods("/ObveTiaServices.asmx/{op}", ServerData.Verbs, async (HttpContext c, string op) =>
            {
                var a = await ServerData.Args(c);
                int.TryParse(a("iCouponID"), out int iCouponID);
                double? dLat = ServerData.Number(a("dLatitude")), dLon = ServerData.Number(a("dLongitude"));
                bool bKm = a("sDistanceType") == "Kilometers";
                lock (d.Gate)
                {
                    switch (op)
                    {
                        case "GetCategories":
                            var cats = d.Offers.Elements("category").ToList();
                            return Reply("Categories", new XElement("TotalCount", cats.Count), new XElement("CategoryList", cats.Select(ct => new XElement("Category",
                                new XElement("id", (int)ct.Attribute("id")), new XElement("title", (string)ct.Attribute("title")),
                                new XElement("subCategories", ct.Elements("sub").Select(s => new XElement("SubCategory", new XElement("id", (int)s.Attribute("id")), new XElement("title", (string)s.Attribute("title")))))))));
                        case "GetCoupon":
                            XElement xeCoupon = Coupons(d).FirstOrDefault(x => (int)x.Attribute("id") == iCouponID);
                            return xeCoupon == null ? Results.NotFound() : Reply("Coupon", Coupon(d, xeCoupon, a("sVkrNumber")).Elements());
                        case "GetCoupons":
                        case "GetAssociatedCoupons":
                            var merchants = op == "GetCoupons" ? Filter(d, a, dLat, dLon, bKm).Select(m => m.Merchant)
                                : d.Offers.Elements("merchant").Where(m => Coupons(d, m).Any(x => (int)x.Attribute("id") == iCouponID));
                            var lCoupons = merchants.SelectMany(m => Coupons(d, m))
                                .Where(x => string.IsNullOrEmpty(a("sOfferType")) || (string)x.Attribute("type") == a("sOfferType")).ToList();
                            return Reply("Coupons", new XElement("TotalCount", lCoupons.Count),
                                new XElement("CouponList", Page(lCoupons, a).Select(x => Coupon(d, x, a("sVkrNumber")))));
                        case "GetMerchants":
                            var found = Filter(d, a, dLat, dLon, bKm).ToList();
                            return Reply("Merchants", new XElement("TotalCount", found.Count), new XElement("MerchantList", Page(found, a).Select(f => Merchant(d, f.Merchant, f.Nearest, f.Distance))));
                        case "GetRedeemToken":
                            XElement xeAccount = d.VkrAccount(a("sVkrNumber"));
                            if (xeAccount == null || (string)xeAccount.Attribute("password") != a("sPassword"))
                            {
                                return Reply("RedeemToken", new XElement("ErrorMessage", "The Value Kard Rewards number or password is incorrect."));
                            }
                            string sToken = Guid.NewGuid().ToString("N");
                            d.RedeemTokens[sToken] = (string)xeAccount.Attribute("number");
                            return Reply("RedeemToken", new XElement("TokenID", sToken));
                        case "RedeemCoupon":
                        case "EmailCoupon":
                        case "RedeemCouponWithVkr":
                            string sTokenArg = op == "RedeemCouponWithVkr" ? a("sSecurityHash") : a("sToken");
                            d.RedeemTokens.TryGetValue(sTokenArg ?? "", out string sVkr);
                            if (op == "RedeemCouponWithVkr" && !string.Equals(sVkr, a("sVkrNumber"), StringComparison.OrdinalIgnoreCase)) sVkr = null;
                            return Reply("Redemption", Redeem(d, op, sVkr, iCouponID));
                        case "GetLocationsByBrandID":
                            var brand = d.Offers.Elements("merchant").Where(m => (string)m.Attribute("brand") == a("iBrandID"));
                            return Reply("ArrayOfLocation", brand.SelectMany(m => m.Elements("location").Select(l => Location(l, (int?)Coupons(d, m).FirstOrDefault()?.Attribute("id") ?? 0))));
                        case "ValidateVkrAccounts":
                            var checks = (a("sAccounts") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n =>
                            {
                                XElement xa = d.VkrAccount(n);
                                string sError = xa == null ? "Account not found." : ServerData.Days(xa, "expires") < ServerData.Today ? "Membership has expired." : null;
                                return new XElement("VkrAccountValidation", new XElement("AccountNumber", n), new XElement("ErrorMessage", sError), new XElement("IsValid", ServerData.Bool(sError == null)));
                            }).ToList();
                            return Reply("VkrAccountValidations", new XElement("IsValid", ServerData.Bool(checks.Count > 0 && checks.All(x => (string)x.Element("IsValid") == "true"))),
                                new XElement("Accounts", checks));
                    }
                }
                return Results.NotFound();
            });
        }

        static IResult Reply(string sRoot, params object[] content) => ServerData.Xml(ServerData.E(Ns, sRoot, content));

        static IEnumerable<XElement> Coupons(ServerData d) => d.Offers.Elements("coupon");

        static IEnumerable<XElement> Coupons(ServerData d, XElement m) => Coupons(d).Where(x => (string)x.Attribute("merchant") == (string)m.Attribute("id"));

        static IEnumerable<T> Page<T>(List<T> list, Func<string, string> a)
        {
            int iStart = int.TryParse(a("iStartPage"), out int s) && s > 0 ? s : 1;
            int iSize = int.TryParse(a("iPageSize"), out int z) && z > 0 ? z : int.MaxValue;
            return list.Skip((iStart - 1) * (iSize == int.MaxValue ? 0 : iSize)).Take(iSize);
        }

        /// <summary>Merchants matching category, offer type, search term, search location and distance; merchants without a location (online) always pass the distance test.</summary>
        static IEnumerable<(XElement Merchant, XElement Nearest, double Distance)> Filter(ServerData d, Func<string, string> a, double? dLat, double? dLon, bool bKm)
        {
            string sCategory = a("sCategory"), sType = a("sOfferType"), sTerm = a("sSearchTerm"), sWhere = a("sSearchLocation");
            int iDistance = int.TryParse(a("iDistance"), out int i) ? i : 0;
            bool Has(string s, string sPart) => (s ?? "").IndexOf(sPart, StringComparison.OrdinalIgnoreCase) >= 0;
            foreach (XElement m in d.Offers.Elements("merchant"))
            {
                var coupons = Coupons(d, m).Where(x => string.IsNullOrEmpty(sType) || (string)x.Attribute("type") == sType).ToList();
                if (coupons.Count == 0 || (!string.IsNullOrEmpty(sCategory) && (string)m.Attribute("category") != sCategory)) continue;
                if (!string.IsNullOrEmpty(sTerm) && !Has((string)m.Attribute("name"), sTerm) && !Has((string)m.Attribute("description"), sTerm) && !coupons.Any(x => Has((string)x.Attribute("text"), sTerm))) continue;
                var locations = m.Elements("location").Where(l => string.IsNullOrEmpty(sWhere) || Has((string)l.Attribute("city"), sWhere) || Has((string)l.Attribute("state"), sWhere) || (string)l.Attribute("postalcode") == sWhere).ToList();
                if (!string.IsNullOrEmpty(sWhere) && locations.Count == 0) continue;
                double Away(XElement l) => dLat.HasValue && dLon.HasValue ? ServerData.Miles(dLat.Value, dLon.Value, (double)l.Attribute("lat"), (double)l.Attribute("lon")) * (bKm ? 1.609344 : 1) : 0;
                XElement nearest = locations.OrderBy(Away).FirstOrDefault();
                double dAway = nearest == null ? 0 : Away(nearest);
                if (nearest != null && dLat.HasValue && iDistance > 0 && dAway > iDistance) continue;
                yield return (m, nearest, Math.Round(dAway, 1));
            }
        }

        static XElement Merchant(ServerData d, XElement m, XElement nearest, double dDistance)
        {
            var coupons = Coupons(d, m).ToList();
            string L(string n) => (string)nearest?.Attribute(n) ?? "";
            return new XElement("Merchant",
                new XElement("BrandID", (string)m.Attribute("brand")), new XElement("MerchantName", (string)m.Attribute("name")),
                new XElement("MerchantDescription", (string)m.Attribute("description")), new XElement("MerchantLogoUrl", (string)m.Attribute("logo")),
                new XElement("MerchantUrl", (string)m.Attribute("url")), new XElement("LocationCount", m.Elements("location").Count()),
                new XElement("CouponCount", coupons.Count), new XElement("PrintableCount", coupons.Count(x => (string)x.Attribute("type") == "Printable")),
                new XElement("MobileCount", coupons.Count(x => (string)x.Attribute("type") == "Mobile")), new XElement("CouponID", (string)coupons[0].Attribute("id")),
                new XElement("OfferText", (string)coupons[0].Attribute("text")), new XElement("ShortDescription", (string)coupons[0].Attribute("short")),
                new XElement("Address", L("address")), new XElement("City", L("city")), new XElement("State", L("state")), new XElement("PostalCode", L("postalcode")),
                new XElement("Country", L("country")), new XElement("Latitude", L("lat") == "" ? "0" : L("lat")), new XElement("Longitude", L("lon") == "" ? "0" : L("lon")),
                new XElement("Distance", dDistance.ToString(ServerData.Invariant)));
        }

        static XElement Coupon(ServerData d, XElement x, string sVkr)
        {
            XElement m = d.Offers.Elements("merchant").First(mm => mm.Attribute("id").Value == x.Attribute("merchant").Value);
            d.Redemptions.TryGetValue(RedemptionKey(sVkr, (int)x.Attribute("id")), out int iRedeemed);
            string A(string n) => (string)x.Attribute(n);
            return new XElement("Coupon",
                new XElement("CouponID", A("id")), new XElement("BrandID", (string)m.Attribute("brand")),
                new XElement("CategoryID", (string)d.Offers.Elements("category").FirstOrDefault(ct => (string)ct.Attribute("title") == (string)m.Attribute("category"))?.Attribute("id")),
                new XElement("MerchantID", (string)m.Attribute("id")), new XElement("MerchantName", (string)m.Attribute("name")),
                new XElement("MerchantDescription", (string)m.Attribute("description")), new XElement("MerchantLogoUrl", (string)m.Attribute("logo")),
                new XElement("MerchantUrl", (string)m.Attribute("url")), new XElement("NumberOfCoupons", A("count")), new XElement("NumberOfRedemtions", iRedeemed),
                new XElement("MaxValue", A("max")), new XElement("OfferText", A("text")), new XElement("OfferType", A("type")), new XElement("OfferValue", A("value")),
                new XElement("PLUCode", A("plu")), new XElement("Restrictions", A("restrictions")), new XElement("Disclaimer", A("disclaimer")),
                new XElement("ShortDescription", A("short")), new XElement("ValidFrom", A("from")), new XElement("ValidTo", A("to")), new XElement("Year", A("year")),
                new XElement("Locations", m.Elements("location").Select(l => Location(l, (int)x.Attribute("id")))));
        }

        static XElement Location(XElement l, int iCouponID) => new XElement("Location",
            new XElement("LocationID", (string)l.Attribute("id")), new XElement("Address", (string)l.Attribute("address")), new XElement("AddressPrefix", ""),
            new XElement("AddressSuffix", ""), new XElement("City", (string)l.Attribute("city")), new XElement("Country", (string)l.Attribute("country")),
            new XElement("Latitude", (string)l.Attribute("lat")), new XElement("Longitude", (string)l.Attribute("lon")), new XElement("PostalCode", (string)l.Attribute("postalcode")),
            new XElement("State", (string)l.Attribute("state")), new XElement("Telephone", (string)l.Attribute("phone")), new XElement("CouponID", iCouponID));

        static string RedemptionKey(string sVkr, int iCouponID) => (sVkr ?? "").ToUpperInvariant() + "/" + iCouponID;

        /// <summary>A redemption uses up one of the member's coupons; e-mailing sends the coupon to the member's address without using it.</summary>
        static object[] Redeem(ServerData d, string op, string sVkr, int iCouponID)
        {
            XElement xeCoupon = Coupons(d).FirstOrDefault(x => (int)x.Attribute("id") == iCouponID);
            XElement xeAccount = d.VkrAccount(sVkr);
            if (xeAccount == null) return new object[] { new XElement("Status", "false"), new XElement("ErrorMessage", "Your redeem session has expired. Please sign in again.") };
            if (xeCoupon == null) return new object[] { new XElement("Status", "false"), new XElement("ErrorMessage", "This offer is no longer available.") };
            XElement pi = xeAccount.Element("primaryinformation");
            string sKey = RedemptionKey(sVkr, iCouponID);
            d.Redemptions.TryGetValue(sKey, out int iUsed);
            if (op != "EmailCoupon")
            {
                if (iUsed >= (int)xeCoupon.Attribute("count")) return new object[] { new XElement("Status", "false"), new XElement("ErrorMessage", "You have already redeemed this offer.") };
                d.Redemptions[sKey] = iUsed + 1;
            }
            else
            {
                d.EmailedCoupons.Add(sKey + " " + (string)pi.Attribute("email"));
            }
            return new object[] { new XElement("Status", "true"), new XElement("MemberID", (string)xeAccount.Attribute("number")),
                new XElement("Message", op == "EmailCoupon" ? "The offer was sent to " + (string)pi.Attribute("email") : "Show this screen to the cashier: " + (string)xeCoupon.Attribute("plu")),
                new XElement("FirstName", (string)pi.Attribute("first")), new XElement("LastName", (string)pi.Attribute("last")) };
        }
    }
}
