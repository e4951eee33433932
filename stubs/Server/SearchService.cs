// Stand-in for the campground search service (SearchServices.asmx): keywords matched against campground names, cities and states.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class SearchService
    {
        static readonly XNamespace Ns = "http://api.example/";
        const double NearbyMiles = 150;

        class Place
        {
            public string Name, Type;
            public double Latitude, Longitude;
            public List<XElement> Campgrounds;
        }

        public static void Map(WebApplication app, ServerData d)
        {
            // Native proxy: SearchResult with top-level campgrounds and the matched locations.
            app.MapMethods("/SearchServices.asmx/Search", ServerData.Verbs, async (HttpContext c) =>
            {
                var sw = Stopwatch.StartNew();
                string sKeywords = (await ServerData.Args(c))("sKeywords") ?? "";
                var (sType, lPlaces) = Search(d, sKeywords);
                var lAll = lPlaces.SelectMany(p => p.Campgrounds).Distinct().ToList();
                XElement Campgrounds(Place p, IEnumerable<XElement> cgs) => new XElement("Campgrounds", cgs.Select(cg => new XElement("Campground",
                    new XElement("CampgroundID", (string)cg.Element("id")), new XElement("Name", (string)cg.Element("name")), new XElement("Alias", (string)cg.Element("alias")),
                    new XElement("Latitude", (string)cg.Element("latitude")), new XElement("Longitude", (string)cg.Element("longitude")),
                    new XElement("Address", (string)cg.Element("address")), new XElement("City", (string)cg.Element("city")), new XElement("StateProvince", (string)cg.Element("stateprovince")),
                    new XElement("CampgroundImage", string.IsNullOrEmpty((string)cg.Element("campgroundimage")) ? "" : "/content/campgrounds/" + (string)cg.Element("alias") + "/photos/" + (string)cg.Element("campgroundimage")),
                    new XElement("Distance", Math.Round(Distance(p ?? lPlaces[0], cg), 1).ToString(ServerData.Invariant)))));
                return ServerData.Xml(ServerData.E(Ns, "SearchResult",
                    Campgrounds(null, lAll),
                    new XElement("SearchLocationList", lPlaces.Select(p => new XElement("SearchLocation", Campgrounds(p, p.Campgrounds),
                        new XElement("GoogleGeocodeTypes", new XElement("string", p.Type)), new XElement("KeywordCount", sKeywords.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length),
                        new XElement("Latitude", p.Latitude.ToString(ServerData.Invariant)), new XElement("Longitude", p.Longitude.ToString(ServerData.Invariant)), new XElement("Location", p.Name)))),
                    new XElement("SearchResultType", sType),
                    new XElement("SearchTime", sw.Elapsed.TotalSeconds.ToString(ServerData.Invariant))));
            });

            // Forms app (SearchApiBLL): SearchResponse/SearchResult with Campgrounds.xml-style campgrounds and amenity/accommodation flags.
            app.MapMethods("/SearchServices.asmx/SearchLocations", ServerData.Verbs, async (HttpContext c) =>
            {
                string sKeywords = (await ServerData.Args(c))("sKeywords") ?? "";
                var (sType, lPlaces) = Search(d, sKeywords);
                return ServerData.Xml(new XElement("SearchResponse", new XElement("SearchResult",
                    new XElement("SearchLocationList", lPlaces.Select(p => new XElement("SearchLocation",
                        new XElement("Location", p.Name), new XElement("Latitude", p.Latitude.ToString(ServerData.Invariant)), new XElement("Longitude", p.Longitude.ToString(ServerData.Invariant)),
                        new XElement("KeywordCount", sKeywords.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length),
                        new XElement("Campgrounds", p.Campgrounds.Select(cg => new XElement("Campground", cg.Elements(),
                            new XElement("Amenities", Flags((string)cg.Element("amenities"), Amenities)),
                            new XElement("Accomodations", Flags((string)cg.Element("sitecategories"), Accommodations)))))))),
                    new XElement("SearchResultType", sType))));
            });
        }

        static (string, List<Place>) Search(ServerData d, string sKeywords)
        {
            string[] words = sKeywords.ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            bool Matches(string s) => words.Length > 0 && words.All(w => (s ?? "").ToLowerInvariant().Contains(w));
            Place At(string sName, string sType, double dLat, double dLon, IEnumerable<XElement> cgs) => new Place
            {
                Name = sName, Type = sType, Latitude = dLat, Longitude = dLon,
                Campgrounds = cgs.OrderBy(cg => ServerData.Miles(dLat, dLon, (double)cg.Element("latitude"), (double)cg.Element("longitude"))).ToList()
            };

            var lByName = d.CampgroundList.Where(cg => Matches((string)cg.Element("name")) || Matches((string)cg.Element("alias"))).ToList();
            if (lByName.Count > 0)
            {
                XElement first = lByName[0];
                return ("Campground", new List<Place> { At((string)first.Element("name"), "establishment", (double)first.Element("latitude"), (double)first.Element("longitude"), lByName) });
            }

            var lPlaces = new List<Place>();
            foreach (XElement sp in d.StateProvinces.Elements("stateprovince").Where(sp => sKeywords.Trim().Equals((string)sp.Element("code"), StringComparison.OrdinalIgnoreCase) || Matches((string)sp.Element("name"))))
            {
                lPlaces.Add(At((string)sp.Element("name"), "administrative_area_level_1", (double)sp.Element("latitude"), (double)sp.Element("longitude"),
                    d.CampgroundList.Where(cg => (string)cg.Element("stateprovincecode") == (string)sp.Element("code"))));
            }
            foreach (var city in d.CampgroundList.GroupBy(cg => (string)cg.Element("city") + ", " + (string)cg.Element("stateprovincecode")).Where(g => Matches(g.Key)))
            {
                double dLat = (double)city.First().Element("latitude"), dLon = (double)city.First().Element("longitude");
                lPlaces.Add(At(city.Key, "locality", dLat, dLon, d.CampgroundList.Where(cg =>
                    ServerData.Miles(dLat, dLon, (double)cg.Element("latitude"), (double)cg.Element("longitude")) <= NearbyMiles)));
            }
            return (lPlaces.Count > 0 ? "Keyword" : "UnMatchedKeyword", lPlaces);
        }

        static double Distance(Place p, XElement cg) => ServerData.Miles(p.Latitude, p.Longitude, (double)cg.Element("latitude"), (double)cg.Element("longitude"));

        static readonly string[] Amenities = { "Pool", "Fishing", "Cable TV", "Mini Golf", "Kamping Kitchen", "Bicycle Rentals", "Hot Tubs/Sauna",
            "Snack Bar/Food Service", "Wi-Fi", "Propane", "Firewood", "Pavilion", "Tours Shuttle", "Dogpark" };
        static readonly string[] Accommodations = { "S", "T", "R", "K" };

        /// <summary>Bit flags in the order of the app's AmenityFlags / AccommodationFlags enums.</summary>
        static int Flags(string sList, string[] names) =>
            (sList ?? "").Split(',').Select(s => Array.IndexOf(names, s.Trim())).Where(i => i >= 0).Aggregate(0, (f, i) => f | 1 << i);
    }
}
