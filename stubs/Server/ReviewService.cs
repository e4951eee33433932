// Stand-in for the campground reviews service (ReviewServices.asmx): paged, filtered and sorted guest reviews.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class ReviewService
    {
        static readonly XNamespace Ns = "http://api.campsite.example/";
        static readonly XNamespace ReviewNs = "http://api.campgrounds.example/";

        public static void Map(WebApplication app, ServerData d)
        {
            // SOAP 1.1 (Forms app): GetReviewsPagedResult holds Review elements in the reviews namespace.
            app.MapPost("/ReviewServices.asmx", async (HttpContext c) =>
            {
                XElement xeCall = await ServerData.SoapBody(c);
                var reviews = Page(d, n => (string)xeCall.Element(Ns + n), ReviewNs);
                return ServerData.Soap(new XElement(Ns + "GetReviewsPagedResponse", new XElement(Ns + "GetReviewsPagedResult", reviews)));
            });

            // HTTP GET/POST (native proxy): ArrayOfReview.
            app.MapMethods("/ReviewServices.asmx/GetReviewsPaged", ServerData.Verbs, async (HttpContext c) =>
            {
                return ServerData.Xml(new XElement(Ns + "ArrayOfReview", Page(d, await ServerData.Args(c), Ns)));
            });
        }

        static IEnumerable<XElement> Page(ServerData d, Func<string, string> a, XNamespace ns)
        {
            int.TryParse(a("iCampgroundID"), out int iCampgroundID);
            int iPage = Math.Max(1, int.TryParse(a("iPageNumber"), out int p) ? p : 1);
            int iSize = int.TryParse(a("iPageSize"), out int s) && s > 0 ? s : 10;
            string sSite = !string.IsNullOrEmpty(a("sCategory")) ? a("sCategory") : a("sSiteType");
            string sSearch = a("sSearch");
            string Comment(XElement r) => r.Nodes().OfType<XText>().FirstOrDefault()?.Value.Trim();
            var reviews = d.CampgroundData.Elements("campground").Where(cg => (int)cg.Attribute("id") == iCampgroundID).Elements("review")
                .Where(r => string.IsNullOrEmpty(sSite) || (string)r.Attribute("site") == sSite)
                .Where(r => string.IsNullOrEmpty(sSearch) || Comment(r).IndexOf(sSearch, StringComparison.OrdinalIgnoreCase) >= 0);
            switch (a("sbtSortByType"))
            {
                case "RatingHighest": reviews = reviews.OrderByDescending(r => (double)r.Attribute("rating")); break;
                case "RatingLowest": reviews = reviews.OrderBy(r => (double)r.Attribute("rating")); break;
                default: reviews = reviews.OrderBy(r => (int)r.Attribute("days")); break;
            }
            return reviews.Skip((iPage - 1) * iSize).Take(iSize).Select(r =>
            {
                DateTime dtEntered = ServerData.Today.AddDays(-(int)r.Attribute("days"));
                string sCode = (string)r.Attribute("site");
                return ServerData.E(ns, "Review",
                    new XElement("ReviewID", (string)r.Attribute("id")), new XElement("ReservationID", "R-" + (string)r.Attribute("id")),
                    new XElement("Rating", (string)r.Attribute("rating")), new XElement("IsVKR", (string)r.Attribute("vkr")),
                    new XElement("ReviewComment", Comment(r)),
                    new XElement("DateEntered", dtEntered), new XElement("DateArrived", dtEntered.AddDays(-5)), new XElement("DateDeparted", dtEntered.AddDays(-2)),
                    new XElement("SiteType", sCode == "R" ? "RV Site" : sCode == "T" ? "Tent Site" : sCode == "K" ? "Camping Cabin" : "Unique"),
                    new XElement("CamperOptIn", "true"), new XElement("Status", "Approved"), new XElement("SiteTypeCategoryCode", sCode),
                    new XElement("ReviewResponseID", r.Element("response") != null ? "RR-" + (string)r.Attribute("id") : ""),
                    new XElement("ReviewResponse", (string)r.Element("response") ?? ""));
            }).ToList();
        }
    }
}
