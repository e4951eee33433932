// Stand-in for the geofence service (GeofenceServices.asmx, SOAP 1.1): the campgrounds nearest a position as monitoring regions.
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class GeofenceService
    {
        static readonly XNamespace Ns = "http://api.renvedor.com/";

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapPost("/GeofenceServices.asmx", async (HttpContext c) =>
            {
                XElement xeCall = await ServerData.SoapBody(c);
                string V(string n) => (string)xeCall.Element(Ns + n);
                double dLat = ServerData.Number(V("dLatitude")) ?? 0, dLon = ServerData.Number(V("dLongitude")) ?? 0;
                int iSize = int.TryParse(V("iListSize"), out int i) ? i : 100;
                var regions = V("sGeofenceType") == "POI" ? Enumerable.Empty<XElement>() : d.CampgroundList
                    .OrderBy(cg => ServerData.Miles(dLat, dLon, (double)cg.Element("latitude"), (double)cg.Element("longitude")))
                    .Take(iSize)
                    .Select(cg => new XElement("GeofenceLocation", new XElement("UniqueId", (string)cg.Element("alias")),
                        new XElement("Lat", (string)cg.Element("latitude")), new XElement("Lon", (string)cg.Element("longitude")), new XElement("Radius", 1000)));
                return ServerData.Soap(ServerData.E(Ns, "GetGeofenceLocationsResponse",
                    new XElement("GetGeofenceLocationsResult", new XElement("GeofenceResult", regions))));
            });
        }
    }
}
