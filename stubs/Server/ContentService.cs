// Stand-in for the content web service (ContentServices.asmx): current revision, revision dates and content zips.
using System;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class ContentService
    {
        static readonly XNamespace Ns = "http://api.campservice.example/";

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapMethods("/ContentServices.asmx/{op}", ServerData.Verbs, async (HttpContext c, string op) =>
            {
                var a = await ServerData.Args(c);
                long.TryParse(a("lRevision"), out long lRevision);
                switch (op)
                {
                    case "GetCurrentRevision":
                        return ServerData.Xml(new XElement(Ns + "long", d.Revision));
                    case "GetRevisionDate":
                        return ServerData.Xml(new XElement(Ns + "DateTime", d.RevisionDate(lRevision).ToString("s")));
                    case "GetCampgroundContentUpdatesByRevision":
                        return Zip(d.ContentZip(lRevision, null));
                    case "GetCampgroundContent":
                        int iID = int.Parse(a("iCampgroundID"));
                        return d.CampgroundXml.ContainsKey(iID) ? Zip(d.ContentZip(0, iID)) : Results.NotFound();
                    case "GetContent":
                        return Zip(d.ContentZip(0, null));
                }
                return Results.NotFound();
            });
        }

        static IResult Zip(byte[] bZip) => ServerData.Xml(new XElement(Ns + "base64Binary", Convert.ToBase64String(bZip)));
    }
}
