// Stand-in for the services' back-end store: the data folder loaded into memory, plus what the apps send (kept in memory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    /// <summary>
    /// Loads the data folder's XML once in the constructor, then replays revisions.xml in ascending
    /// id order onto the per-campground trees: each edit's slash-separated path is walked, with
    /// missing elements created, a set edit clears the target before its nodes are added, and every
    /// change element is logged in Changes with its revision, date, campground and type. Revision
    /// and RevisionDate read that log and fall back to the seed values when no logged change
    /// applies. ContentZip uses the log to choose what a device receives: one campground when one
    /// is asked for, every loaded campground when the device is older than the seed, and otherwise
    /// only those changed after its revision. Unless a single campground is asked for, it also adds
    /// the shared lists, review summaries recomputed from the reviews, the updates list and the
    /// current revision. The remaining members are lookups over the loaded members and campgrounds,
    /// plus helpers that read ASMX arguments or SOAP bodies and write XML or SOAP replies.
    /// </summary>
    public class ServerData
    {
        public static readonly string[] Verbs = { "GET", "POST" };
        public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public readonly XElement Campgrounds, StateProvinces, Members, Offers, CampgroundData, Partners;
        public readonly XElement RemoteConfig;
        public readonly Dictionary<int, XElement> CampgroundXml = new Dictionary<int, XElement>();
        public readonly List<(long Revision, DateTime Date, int CampgroundID, string Type)> Changes = new List<(long, DateTime, int, string)>();
        public readonly long SeedRevision;
        public readonly DateTime SeedDate;

        // What the apps send, read back by later calls.
        public readonly object Gate = new object();
        public readonly Dictionary<string, Dictionary<int, XElement>> NotificationPreferences = new Dictionary<string, Dictionary<int, XElement>>();
        public readonly Dictionary<string, string> Devices = new Dictionary<string, string>();
        public readonly Dictionary<string, string> RedeemTokens = new Dictionary<string, string>();
        public readonly Dictionary<string, int> Redemptions = new Dictionary<string, int>();
        public readonly List<string> EmailedCoupons = new List<string>();
        public readonly Dictionary<string, string> AccessTokens = new Dictionary<string, string>();
        public readonly List<(string Form, Dictionary<string, string> Fields)> FeedbackEntries = new List<(string, Dictionary<string, string>)>();

        public ServerData(string sDataFolder)
        {
            string sXmlFolder = Path.Combine(sDataFolder, "Xml");
            Campgrounds = XElement.Load(Path.Combine(sXmlFolder, "Campgrounds.xml"));
            StateProvinces = XElement.Load(Path.Combine(sXmlFolder, "StateProvinces.xml"));
            Members = XElement.Load(Path.Combine(sDataFolder, "members.xml"));
            Offers = XElement.Load(Path.Combine(sDataFolder, "offers.xml"));
            CampgroundData = XElement.Load(Path.Combine(sDataFolder, "campgrounds.xml"));
            Partners = XElement.Load(Path.Combine(sDataFolder, "partners.xml"));
            RemoteConfig = XElement.Load(Path.Combine(sDataFolder, "remoteconfig.xml"));
            foreach (string sFile in Directory.GetFiles(Path.Combine(sXmlFolder, "CampgroundXml"), "*.xml"))
            {
                CampgroundXml[int.Parse(Path.GetFileNameWithoutExtension(sFile))] = XElement.Load(sFile);
            }
            SeedRevision = long.Parse(File.ReadAllLines(Path.Combine(sXmlFolder, "revision.txt"))[0].Trim());

            // Later revisions are edits of the seed content: apply them in order.
            XElement xeRevisions = XElement.Load(Path.Combine(sDataFolder, "revisions.xml"));
            SeedDate = (DateTime)xeRevisions.Attribute("basedate");
            foreach (XElement xeRevision in xeRevisions.Elements("revision").OrderBy(r => (long)r.Attribute("id")))
            {
                foreach (XElement xeChange in xeRevision.Elements("change"))
                {
                    int iID = (int)xeChange.Attribute("campground");
                    foreach (XElement xeEdit in xeChange.Elements())
                    {
                        XElement xeTarget = CampgroundXml[iID];
                        foreach (string sPart in xeEdit.Attribute("path").Value.Split('/'))
                        {
                            if (xeTarget.Element(sPart) == null) xeTarget.Add(new XElement(sPart));
                            xeTarget = xeTarget.Element(sPart);
                        }
                        if (xeEdit.Name == "set") xeTarget.RemoveNodes();
                        xeTarget.Add(xeEdit.Nodes());
                    }
                    Changes.Add(((long)xeRevision.Attribute("id"), (DateTime)xeRevision.Attribute("date"), iID, (string)xeChange.Attribute("type")));
                }
            }
        }

        public long Revision => Changes.Count > 0 ? Changes.Max(c => c.Revision) : SeedRevision;

        public DateTime RevisionDate(long lRevision) => Changes.Where(c => c.Revision <= lRevision).Select(c => c.Date).DefaultIfEmpty(SeedDate).Max();

        /// <summary>Zip of the AppData/Xml layout: everything for a device older than the seed, else what changed after its revision.</summary>
        public byte[] ContentZip(long lDeviceRevision, int? iOnlyCampgroundID)
        {
            var lChanges = Changes.Where(c => c.Revision > lDeviceRevision).ToList();
            IEnumerable<int> ids = iOnlyCampgroundID.HasValue ? new[] { iOnlyCampgroundID.Value }
                : lDeviceRevision < SeedRevision ? CampgroundXml.Keys : lChanges.Select(c => c.CampgroundID).Distinct();
            using (var msZip = new MemoryStream())
            {
                using (var zip = new ZipArchive(msZip, ZipArchiveMode.Create, true))
                {
                    void Add(string sName, string sText)
                    {
                        using (var sw = new StreamWriter(zip.CreateEntry(sName).Open(), new UTF8Encoding(false))) sw.Write(sText);
                    }
                    if (!iOnlyCampgroundID.HasValue)
                    {
                        Add("Campgrounds.xml", Campgrounds.ToString());
                        Add("StateProvinces.xml", StateProvinces.ToString());
                        Add("CampgroundReviewSummaries.xml", ReviewSummaries().ToString());
                        Add("CampgroundsUpdated.xml", new XElement("updates", lChanges.Select(c => new XElement("update",
                            new XAttribute("campgroundid", c.CampgroundID), new XAttribute("type", c.Type)))).ToString());
                        Add("revision.txt", Revision + "\n");
                    }
                    foreach (int iID in ids.Where(CampgroundXml.ContainsKey))
                    {
                        Add("CampgroundXml/" + iID.ToString("D5") + ".xml", CampgroundXml[iID].ToString());
                    }
                }
                return msZip.ToArray();
            }
        }

        /// <summary>CampgroundReviewSummaries.xml computed from the reviews.</summary>
        public XElement ReviewSummaries()
        {
            XElement Stat(string sName, IEnumerable<XElement> reviews) => new XElement(sName + "Count", reviews.Count());
            XElement Avg(string sName, IEnumerable<XElement> reviews) => new XElement(sName,
                reviews.Any() ? reviews.Average(r => (double)r.Attribute("rating")).ToString("0.##", Invariant) : "0");
            return new XElement("campgrounds", CampgroundData.Elements("campground").Select(cg =>
            {
                var all = cg.Elements("review").ToList();
                var el = new XElement("campground", new XAttribute("id", ((int)cg.Attribute("id")).ToString("D6")),
                    new XElement("count", all.Count), Avg("average", all));
                foreach (var (sName, sCode) in new[] { ("cabin", "K"), ("rv", "R"), ("tent", "T"), ("special", "S") })
                {
                    var part = all.Where(r => (string)r.Attribute("site") == sCode).ToList();
                    el.Add(Stat(sName, part), Avg(sName + "Rating", part));
                }
                return el;
            }));
        }

        #region Lookups

        public IEnumerable<XElement> CampgroundList => Campgrounds.Elements("campground");

        public XElement Campground(int iID) => CampgroundList.FirstOrDefault(c => (int)c.Element("id") == iID);

        public XElement VkrAccount(string sNumber) => Members.Elements("vkraccount")
            .FirstOrDefault(a => string.Equals((string)a.Attribute("number"), sNumber?.Trim(), StringComparison.OrdinalIgnoreCase));

        public XElement User(string sID) => Members.Elements("user").FirstOrDefault(u => (string)u.Attribute("id") == sID);

        public static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);

        public static DateTime Days(XElement xe, string sAttribute) => Today.AddDays((int)xe.Attribute(sAttribute));

        static readonly (string Name, string Attribute)[] HolderFields = { ("PrefixString", "prefix"), ("FirstName", "first"), ("MiddleName", "middle"),
            ("LastName", "last"), ("Suffix", "suffix"), ("AddressType", "addresstype"), ("AddressLine1", "address1"), ("AddressLine2", "address2"),
            ("AddressLine3", "address3"), ("City", "city"), ("StateProvince", "state"), ("StateProvinceCode", "statecode"), ("PostalCode", "postalcode"),
            ("Country", "country"), ("CountryCode", "countrycode"), ("EmailType", "emailtype"), ("EmailAddress", "email"), ("PhoneNumberType", "phonetype"),
            ("PhoneNumber", "phone") };

        /// <summary>The account holder's PrimaryInformation (wire name, value) of a rewards account.</summary>
        public static Dictionary<string, string> Holder(XElement xa) =>
            HolderFields.ToDictionary(f => f.Name, f => (string)xa.Element("primaryinformation").Attribute(f.Attribute) ?? "");

        /// <summary>A reservation as ReservationDetail (wire name, value): the Forms app's fields, a superset of the native proxy's.</summary>
        public Dictionary<string, object> Reservation(XElement r)
        {
            XElement cg = Campground((int)r.Attribute("campground"));
            DateTime dtArrive = Days(r, "arrive");
            // The API names the campground without its brand segment (the app appends it).
            string sName = (string)cg?.Element("name"), sSegment = (string)cg?.Element("segmentation");
            return new Dictionary<string, object>
            {
                ["Alias"] = (string)cg?.Element("alias"), ["ReservationNumber"] = (string)r.Attribute("number"),
                ["CampgroundName"] = sSegment == null ? sName : Regex.Replace(sName, " " + sSegment + "$", "", RegexOptions.IgnoreCase),
                ["ArrivalDate"] = dtArrive, ["DepartDate"] = dtArrive.AddDays((int)r.Attribute("nights")), ["Nights"] = (int)r.Attribute("nights"),
                ["Status"] = (string)r.Attribute("status"), ["Adults"] = (int)r.Attribute("adults"), ["Children"] = (int)r.Attribute("children"),
                ["ExternalRef"] = (string)r.Attribute("number"), ["PointsEarned"] = (int)r.Attribute("points"), ["SiteNumber"] = (string)r.Attribute("site"),
                ["CampgroundAddress"] = (string)cg?.Element("address"),
                ["Cancelled"] = (string)r.Attribute("status") == "Cancelled", ["CampgroundID"] = (string)r.Attribute("campground"),
                ["AmountDue"] = (double)r.Attribute("amount"), ["DepositAmount"] = (double)r.Attribute("deposit"), ["PaymentAmount"] = (double)r.Attribute("paid"),
                ["EquipmentType"] = (string)r.Attribute("equipment"), ["EquipmentLength"] = (int?)r.Attribute("length") ?? 0, ["HasPets"] = (bool)r.Attribute("pets")
            };
        }

        public static double Miles(double dLat1, double dLon1, double dLat2, double dLon2)
        {
            double R(double d) => d * Math.PI / 180;
            double a = Math.Pow(Math.Sin(R(dLat2 - dLat1) / 2), 2) + Math.Cos(R(dLat1)) * Math.Cos(R(dLat2)) * Math.Pow(Math.Sin(R(dLon2 - dLon1) / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        #endregion

        #region Wire helpers

        /// <summary>Reads ASMX-style arguments from the query string or a posted form.</summary>
        public static async Task<Func<string, string>> Args(HttpContext c)
        {
            IFormCollection form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
            return n => c.Request.Query.TryGetValue(n, out var q) ? q.ToString() : form != null && form.TryGetValue(n, out var f) ? f.ToString() : null;
        }

        public static double? Number(string sValue) =>
            double.TryParse(sValue?.Replace(',', '.'), NumberStyles.Float, Invariant, out double d) ? d : (double?)null;

        /// <summary>The first element of a SOAP 1.1 body.</summary>
        public static async Task<XElement> SoapBody(HttpContext c)
        {
            XDocument xd = await XDocument.LoadAsync(c.Request.Body, LoadOptions.None, default);
            return xd.Descendants().First(e => e.Parent != null && e.Parent.Name.LocalName == "Body");
        }

        public static IResult Xml(XElement xe) => Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xe.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");

        public static IResult Soap(XElement xe)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            return Xml(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", xe)));
        }

        /// <summary>Element tree in one namespace: E(ns, "Name", content...) with content applied to that namespace recursively.</summary>
        public static XElement E(XNamespace ns, string sName, params object[] content)
        {
            var xe = new XElement(ns + sName, content);
            foreach (XElement child in xe.DescendantsAndSelf()) child.Name = ns + child.Name.LocalName;
            return xe;
        }

        public static string Bool(bool b) => b ? "true" : "false";

        #endregion
    }
}
