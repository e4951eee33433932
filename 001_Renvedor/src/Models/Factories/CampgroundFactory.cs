/*
 * Turns campground XML into Campground objects. The single-element Construct reads a full
 * campground element field by field. It requires many child elements, fills in defaults for the
 * optional ones, and hands the amenities block to GetCampgroundAmenities. It builds media paths
 * through CampgroundsBLL.GetContentPath and PhotoFactory from the website URL and alias it has
 * already set, so those two must be filled before any path is made. The three list builders filter
 * a campgrounds document by name keywords, by exact state code or by state text, project each
 * match into a partial Campground, and sort the result by name. Small helpers turn amenity strings
 * into tri-state numbers or flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Renvedor.Mobile.Models.Factories
{
    // CampgroundFactory Class
	// Constructs a new Campground object
    public class CampgroundFactory
    {
        /// <summary>
        /// Shared by every builder for latitude and longitude, so "43.5" parses as 43.5 whatever
        /// the thread culture is; a comma-decimal culture would otherwise misread the dot.
        /// </summary>
        private static IFormatProvider fpUsNumberFormatProvider = new CultureInfo("en-US").NumberFormat;

        #region Construction

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="xeCampground">Campground xml element from campground.info xml document</param>
        /// <returns>Campground object</returns>
        /// <Description>Constructs a new campground object</Description>
        /// <Date>Feb 16, 2012</Date>
        public static Campground Construct(XElement xeCampground)
        {
            // Builds one full Campground from a campground element. The element must hold
            // generalinfo, welcomemessage, social, awards and amenities, and several required
            // leaves inside them; any missing one makes Element return null, and the next .Value
            // throws NullReferenceException, so no partial object is returned. The en-US date
            // format here is used for the season and host dates.
            IFormatProvider dtUsDtFormatProvider = new CultureInfo("en-US").DateTimeFormat;

            // A new DateTimeStyles is the zero value, DateTimeStyles.None, so the TryParse calls
            // below apply no extra style flags.
            DateTimeStyles dtsStyles = new DateTimeStyles();

            // Fields not assigned below keep whatever defaults Campground gives them, for example
            // EventCount when there are no events.
            Campground campground = new Campground();

            XElement xeGeneralInfo = xeCampground.Element("generalinfo");

            // When activatereservations is absent, reservations default to on. When it is present,
            // Convert.ToBoolean accepts only "true" or "false" in any case and throws
            // FormatException on anything else, such as "1".
            campground.ActivateReservations = (xeGeneralInfo.Elements("activatereservations").Any()) ? Convert.ToBoolean(xeGeneralInfo.Element("activatereservations").Value) : true;
            campground.Alias = xeGeneralInfo.Element("alias").Value.Trim();
            campground.Name = xeGeneralInfo.Element("campgroundname").Element("listing").Value.Trim();
            // The id is normalized to at least five digits: "42" and "00042" both become "00042",
            // while 123456 stays "123456". LocatorMap and the image paths later depend on this
            // padded form.
            campground.CampgroundID = Convert.ToInt32(xeGeneralInfo.Element("id").Value.Trim()).ToString("D5");

            // When segmentation is absent, Segmentation keeps the Campground default. When it is
            // present, Standard is the starting value.
            if (xeGeneralInfo.Elements("segmentation").Any())
            {
                campground.Segmentation = Campground.SegmentationTypes.Standard;
                if (xeGeneralInfo.Elements("segmentation").Any() == true)
                {
                    Campground.SegmentationTypes ctResult = new Campground.SegmentationTypes();
                    // Enum.TryParse without ignoreCase is case-sensitive, so text that matches no
                    // member name exactly falls back to Standard. A purely numeric string still
                    // parses to that numeric enum value.
                    if (Enum.TryParse<Campground.SegmentationTypes>(xeGeneralInfo.Element("segmentation").Value.Trim(), out ctResult) == false)
                        ctResult = Campground.SegmentationTypes.Standard;

                    campground.Segmentation = ctResult;
                }
            }

            // Both coordinates must be present and numeric, because Convert.ToDecimal throws on
            // empty or non-numeric text.
            campground.Latitude = Convert.ToDecimal(xeGeneralInfo.Element("latitude").Value.Trim(), fpUsNumberFormatProvider);
            campground.Longitude = Convert.ToDecimal(xeGeneralInfo.Element("longitude").Value.Trim(), fpUsNumberFormatProvider);
            // The phonenumbers element and its information, reservation and fax children are all
            // required.
            campground.PhoneNumberInformation = xeGeneralInfo.Element("phonenumbers").Element("information").Value.Trim();
            campground.PhoneNumberReservation = xeGeneralInfo.Element("phonenumbers").Element("reservation").Value.Trim();
            campground.FaxNumber = xeGeneralInfo.Element("phonenumbers").Element("fax").Value.Trim();
            // The address is lower-cased so that it compares consistently; an absent email element
            // yields an empty string, which triggers the fallback below.
            campground.EmailAddress = (xeGeneralInfo.Elements("email").Any()) ? xeGeneralInfo.Element("email").Value.Trim().ToLower() : string.Empty;


            // If there is no email address specified in the standard e-mail address field look in emailpreferences for a post stay from email
            // Post stay emails are usually just a non-monitored no-reply account
            if (string.IsNullOrEmpty(campground.EmailAddress))
            {
                // Every level of emailpreferences/poststay/fromemail is checked before it is read,
                // so a missing link anywhere leaves EmailAddress empty instead of throwing.
                campground.EmailAddress = (xeCampground.Elements("emailpreferences").Any() && xeCampground.Element("emailpreferences").Elements("poststay").Any() && xeCampground.Element("emailpreferences").Element("poststay").Elements("fromemail").Any()) ? 
                    xeCampground.Element("emailpreferences").Element("poststay").Element("fromemail").Value.Trim().ToLower() : string.Empty;
            }

            // website/url is required even when it is empty, and the content paths built later are
            // derived from this value.
            campground.WebsiteUrl = xeGeneralInfo.Element("website").Element("url").Value.Trim();
            if (string.IsNullOrEmpty(campground.WebsiteUrl) == false)
            {
                campground.WebsiteUrl = (!campground.WebsiteUrl.Contains("http://") && !campground.WebsiteUrl.Contains("https://")) ? "http://" + campground.WebsiteUrl : campground.WebsiteUrl;
            }
            // The external link is optional; when it is absent, ExternalWebsiteUrl is not assigned
            // at all. When it is present, it gets the same scheme prefixing as the main website.
            if(xeGeneralInfo.Element("website").Elements("external").Any())
            {
                campground.ExternalWebsiteUrl = xeGeneralInfo.Element("website").Element("external").Value.Trim();
                if (string.IsNullOrEmpty(campground.ExternalWebsiteUrl) == false)
                {
                    campground.ExternalWebsiteUrl = (!campground.ExternalWebsiteUrl.Contains("http://") && !campground.ExternalWebsiteUrl.Contains("https://")) ? "http://" + campground.ExternalWebsiteUrl : campground.ExternalWebsiteUrl;
                }
            }

            // The alert comes in two shapes. A structured alert has description and id children;
            // the id is read only in that case and is then required. A plain alert is just the
            // element's own text.
            if (xeGeneralInfo.Elements("alert").Any())
            {
                string alert = "";

                if (xeGeneralInfo.Element("alert").Elements("description").Any())
                {
                    campground.AlertID = xeGeneralInfo.Element("alert").Element("id").Value.Trim();
                    alert = xeGeneralInfo.Element("alert").Element("description").Value.Trim();
                }
                else
                {
                    alert = xeGeneralInfo.Element("alert").Value.Trim();                    
                }

                campground.Alert = alert;
    
            }

            // The physical address block is required in full: address, city, state, stateabbrev,
            // zip and country must all exist.
            campground.Address = xeGeneralInfo.Element("addresses").Element("physical").Element("address").Value.Trim();
            campground.City = xeGeneralInfo.Element("addresses").Element("physical").Element("city").Value.Trim();
            campground.StateProvince = xeGeneralInfo.Element("addresses").Element("physical").Element("state").Value.Trim();
            campground.StateProvinceCode = xeGeneralInfo.Element("addresses").Element("physical").Element("stateabbrev").Value.Trim();
            campground.PostalCode = xeGeneralInfo.Element("addresses").Element("physical").Element("zip").Value.Trim();
            campground.Country = xeGeneralInfo.Element("addresses").Element("physical").Element("country").Value.Trim();
            // scoutprogram must be literal true or false text. kampgreenprogram below must be an
            // integer; empty text throws FormatException.
            campground.HasScoutProgram = Convert.ToBoolean(xeGeneralInfo.Element("scoutprogram").Value.Trim());

            campground.ScoutProgramDescription = xeGeneralInfo.Element("scoutprogramdescription").Value.Trim();
            campground.KampGreenProgram = Convert.ToInt32(xeGeneralInfo.Element("kampgreenprogram").Value.Trim());

            // The Season object is always created, so callers never see a null CampgroundSeason
            // even when the season element is missing.
            campground.CampgroundSeason = new Season();

            if (xeGeneralInfo.Elements("season").Any())
            {
                DateTime dtOpenDate = new DateTime();
                DateTime dtCloseDate = new DateTime();

                // The TryParse results are ignored, so an unparseable date, such as an empty
                // string, leaves the value at DateTime.MinValue and does not throw. Callers should
                // treat MinValue as unknown.
                DateTime.TryParse(xeGeneralInfo.Element("season").Element("opendate").Value.Trim(), dtUsDtFormatProvider, dtsStyles, out dtOpenDate);
                DateTime.TryParse(xeGeneralInfo.Element("season").Element("closedate").Value.Trim(), dtUsDtFormatProvider, dtsStyles, out dtCloseDate);

                // Only "true" in any case counts as open all year; any other text, including
                // empty, gives false without throwing, unlike the Convert.ToBoolean calls above.
                campground.CampgroundSeason.OpenAllYear = (xeGeneralInfo.Element("season").Element("openallyear").Value.Trim().ToLower() == "true") ? true : false;
                campground.CampgroundSeason.OpenDate = dtOpenDate;
                campground.CampgroundSeason.CloseDate = dtCloseDate;
            }

            // welcomemessage with both introduction and description is required.
            campground.IntroductionMessage = xeCampground.Element("welcomemessage").Element("introduction").Value.Trim();
            campground.DescriptionMessage = xeCampground.Element("welcomemessage").Element("description").Value.Trim();

            // The directory section and each of its children are optional and become empty strings
            // when absent.
            campground.DrivingDirections = ((xeCampground.Elements("directory").Any() && xeCampground.Element("directory").Elements("directions").Any())) ? xeCampground.Element("directory").Element("directions").Value.Trim() : string.Empty;
            campground.DirectoryCopy = ((xeCampground.Elements("directory").Any() && xeCampground.Element("directory").Elements("copy").Any())) ? xeCampground.Element("directory").Element("copy").Value.Trim() : string.Empty;

            campground.CampgroundAmenities = GetCampgroundAmenities(xeCampground);

            // Counts every hotdeal child regardless of whether it is currently displayable; the
            // web-active count below applies the display rules.
            campground.HotDealCount = (xeCampground.Elements("hotdeals").Any() && xeCampground.Element("hotdeals").Elements("hotdeal").Any()) ? xeCampground.Element("hotdeals").Elements("hotdeal").Count() : 0;
            campground.HotDealActiveWebCount = 0;
            if (campground.HotDealCount > 0)
            {
                try
                {
                    // Counts the deals for which HotDealsBLL.DisplayHotDeal accepts the public
                    // flag and the three date strings. Each hotdeal must contain all four child
                    // elements.
                    campground.HotDealActiveWebCount = xeCampground.Element("hotdeals").Elements("hotdeal").Where(hotdeal => HotDealsBLL.DisplayHotDeal(hotdeal.Element("public").Value, hotdeal.Element("displaystartdate").Value, hotdeal.Element("displayenddate").Value, hotdeal.Element("validenddate").Value)).Count();

                }
                catch // A hotdeal may carry invalid dates such as 0/0/0; on error just display the hotdeal
                {
                    // The catch covers any exception from the whole count, including a hotdeal
                    // missing one of the four children, and reports 1 however many deals exist.
                    // Even a single bad deal therefore makes the campground show as having an
                    // active deal.
                    campground.HotDealActiveWebCount = 1;
                }
            }

            // Each media count is 0 when either the container or its child elements are missing,
            // so a present but empty container also gives 0.
            campground.PhotoAlbumCount = (xeCampground.Elements("photoalbums").Any() && xeCampground.Element("photoalbums").Elements("photoalbum").Any()) ? xeCampground.Element("photoalbums").Elements("photoalbum").Count() : 0;
            campground.NewsCount = (xeCampground.Elements("campnews").Any() && xeCampground.Element("campnews").Elements("news").Any()) ? xeCampground.Element("campnews").Elements("news").Count() : 0;
            campground.VideoCount = (xeCampground.Elements("videos").Any() && xeCampground.Element("videos").Elements("video").Any()) ? xeCampground.Element("videos").Elements("video").Count() : 0;
            campground.VirtualTourCount = (xeCampground.Elements("vrtours").Any() && xeCampground.Element("vrtours").Elements("tour").Any()) ? xeCampground.Element("vrtours").Elements("tour").Count() : 0;

            // A null sequence marks "no events". In that case EventCount and the two category
            // counts are never assigned.
            IEnumerable<XElement> xeEvents = (xeCampground.Elements("events").Any() && xeCampground.Element("events").Elements("item").Any()) ? xeCampground.Element("events").Elements("item") : null;
            if (xeEvents != null)
            {
                campground.EventCount = xeEvents.Count();
                // Elements("category") on the item sequence collects category children across all
                // items. An item without a category adds to EventCount but to neither sub-count.
                // The comparison uses the exact, case-sensitive enum member name, so "local" does
                // not match.
                if (xeEvents.Elements("category").Any())
                {
                    campground.EventLocalCount = xeEvents.Elements("category").Count(e => e.Value == Event.CategoryTypes.Local.ToString());
                    campground.EventCampgroundCount = xeEvents.Elements("category").Count(e => e.Value == Event.CategoryTypes.Campground.ToString());
                }
            }

            // Attractions get only a total. Activities below use the same scheme as events: a null
            // sequence means none, and category counts are matched by enum name.
            campground.AttractionCount = (xeCampground.Elements("attractions").Any() && xeCampground.Element("attractions").Elements("item").Any()) ? xeCampground.Element("attractions").Elements("item").Count() : 0;
            IEnumerable<XElement> xeActivities = (xeCampground.Elements("activities").Any() && xeCampground.Element("activities").Elements("item").Any()) ? xeCampground.Element("activities").Elements("item") : null;
            if (xeActivities != null)
            {
                campground.ActivityCount = xeActivities.Count();
                if (xeActivities.Elements("category").Any())
                {
                    campground.ActivityLocalCount = xeActivities.Elements("category").Count(e => e.Value == Activity.CategoryTypes.Local.ToString());
                    campground.ActivityCampgroundCount = xeActivities.Elements("category").Count(e => e.Value == Activity.CategoryTypes.Campground.ToString());
                }
            }
            // True exactly when at least one group element exists; HasExtendedStays follows the
            // same rule.
            campground.HasGroups = (xeCampground.Elements("groups").Any() && xeCampground.Element("groups").Elements("group").Any()) ? (xeCampground.Element("groups").Elements("group").Count() > 0) : false;
            campground.HasExtendedStays = (xeCampground.Elements("extendedstays").Any() && xeCampground.Element("extendedstays").Elements("extendedstay").Any()) ? (xeCampground.Element("extendedstays").Elements("extendedstay").Count() > 0) : false;
            // Counts the item children of generalinfos, or 0 when the container or its items are
            // missing.
            campground.GeneralInfoCount = (xeCampground.Elements("generalinfos").Any() && xeCampground.Element("generalinfos").Elements("item").Any()) ? xeCampground.Element("generalinfos").Elements("item").Count() : 0;

            // The photo count spans all albums, because the Elements chain flattens the photos of
            // every photoalbum. For example, albums holding 3 and 2 photos give 5.
            campground.PhotoCount = (xeCampground.Elements("photoalbums").Any() && xeCampground.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any()) ? xeCampground.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Count() : 0;
            // Counts the coverphoto children of coverphotos, or 0 when there are none.
            campground.CoverPhotoCount = (xeCampground.Elements("coverphotos").Any() && xeCampground.Element("coverphotos").Elements("coverphoto").Any()) ? xeCampground.Element("coverphotos").Elements("coverphoto").Count() : 0;

            // Takes the url of the first photo in document order across all albums, so an empty
            // first album is skipped. That photo must have a url child.
            campground.CampgroundImage = (xeCampground.Elements("photoalbums").Any() && xeCampground.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any()) ? xeCampground.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").First().Element("url").Value.Trim() : "";
       
            if(!string.IsNullOrEmpty(campground.CampgroundImage))
            {
                // Only a non-empty image name is rewritten into a full path. This uses WebsiteUrl
                // and Alias, which must already be set above.
                campground.CampgroundImage = PhotoFactory.GetNewImagePath(CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias), campground.CampgroundImage);
            }

            // An absent sitemap image stays null instead of becoming an empty string, so later
            // code can tell it is missing.
            campground.SiteMapImage = xeCampground.Elements("sitemap").Any() && xeCampground.Element("sitemap").Elements("image").Any() ? xeCampground.Element("sitemap").Element("image").Value.Trim() : null; ;

            if(!string.IsNullOrEmpty(campground.SiteMapImage))
            {
                // The file name is appended to the campground content path under "sitemap/"; the
                // PDF below gets the same treatment.
                campground.SiteMapImage = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "sitemap/" + campground.SiteMapImage;
            }

            // An absent sitemap PDF stays null, and only a non-empty name is turned into a path.
            campground.SiteMapPdf = xeCampground.Elements("sitemap").Any() && xeCampground.Element("sitemap").Elements("pdf").Any() ? xeCampground.Element("sitemap").Element("pdf").Value.Trim() : null;

            if(!string.IsNullOrEmpty(campground.SiteMapPdf))
            {
                campground.SiteMapPdf = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "sitemap/" + campground.SiteMapPdf;
            }
            
             //Some campgrounds don't have a photoalbums element. For those campgrounds, look in the 'photos' node instead. 

            if (string.IsNullOrEmpty(campground.CampgroundImage) && xeCampground.Elements("photos").Any() && xeCampground.Element("photos").Element("photo") != null)
            {
                // A photos/photo element without a url child throws here, because the null check
                // above covers only the photo element itself.
                var url = xeCampground.Element("photos").Element("photo").Element("url").Value.Trim(); // Used for profile photo
                // The photo built by PhotoFactory from this url supplies the Url that is mapped
                // into the campground image path.
                var photo = PhotoFactory.Construct(xeCampground,url);
                campground.CampgroundImage = PhotoFactory.GetNewImagePath(CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias), photo.Url);
            }

            // Always set, whether or not the file exists. With ID "00042" the path ends in
            // "documents/map_00042.gif", which relies on the padding done at the top.
            campground.LocatorMap = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "documents/map_" + campground.CampgroundID + ".gif";

            // The Host object is always created. Its fields stay at their defaults when there is
            // no host element.
            campground.CampgroundHost = new Host();

            if (xeCampground.Elements("host").Any())
            {
                DateTime dtOwnerSince = new DateTime();
                // ownersince is parsed leniently, so bad text leaves DateTime.MinValue. The name,
                // description, phototype and quote children are required when host exists.
                DateTime.TryParse(xeCampground.Element("host").Element("ownersince").Value.Trim(), dtUsDtFormatProvider, dtsStyles, out dtOwnerSince);
                campground.CampgroundHost.OwnerSince = dtOwnerSince;
                campground.CampgroundHost.Name = xeCampground.Element("host").Element("name").Value.Trim();
                campground.CampgroundHost.Description = xeCampground.Element("host").Element("description").Value.Trim();
                campground.CampgroundHost.PhotoType = xeCampground.Element("host").Element("phototype").Value.Trim();
                // The host photo is optional and must be non-blank; only then is it given a
                // "host/" content path, and otherwise Photo keeps its default.
                if (xeCampground.Element("host").Element("photo") != null && string.IsNullOrEmpty(xeCampground.Element("host").Element("photo").Value.Trim()) == false)
                    campground.CampgroundHost.Photo =  CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "host/" + xeCampground.Element("host").Element("photo").Value.Trim();
                campground.CampgroundHost.Quote = xeCampground.Element("host").Element("quote").Value.Trim();
            }

            // The social element itself is required. Items whose combined text is blank are
            // skipped.
            campground.SocialLinks = new List<SocialLink>();
            SocialLink sl = new SocialLink();
            foreach (XElement xe in xeCampground.Element("social").Elements("item").Select(el => el))
            {
                if(!String.IsNullOrEmpty(xe.Value.Trim()))
                {
                    sl = new SocialLink();
                    // Enum.Parse is case-sensitive and throws ArgumentException on a type name
                    // that matches no SocialTypes member, which aborts the whole Construct.
                    sl.Type = (SocialLink.SocialTypes)Enum.Parse(typeof(SocialLink.SocialTypes), xe.Element("type").Value);
                    sl.LinkUrl = xe.Element("linkurl").Value.Trim();
                    campground.SocialLinks.Add(sl);
                }
            }

            // The awards element is required. Each child counts as an award, and the child's
            // element name becomes the award Type.
            campground.Awards = new List<Award>();
            Award award = new Award();
            // These flags record whether a founders or a presidents award has already been added,
            // so only the first of each kind is kept.
            Boolean foundersYear = false;
            Boolean presidentsYear = false;

            foreach (XElement xe in xeCampground.Element("awards").Elements().Select(el => el))
            {
                if (!String.IsNullOrEmpty(xe.Value.Trim()))
                {
                    int year = 0;

                    award = new Award();
                    award.Type = xe.Name.ToString();
                    award.AwardUrl = "/content/images/" + xe.Value.Trim();
                    // RightToLeft makes the match the last run of four digits in the path. For
                    // "/content/images/12345.png" the match is "2345". A path with no four digits
                    // leaves year at 0.
                    int.TryParse(Regex.Match(award.AwardUrl, "\\d{4}", RegexOptions.RightToLeft).Value, out year);

                    // A year of 0 means no year was found, and such an award is always kept.
                    // Otherwise only the current year or the one before is kept. For example, if
                    // the current year is Y, an award marked Y-2 is skipped.
                    if (year != 0)
                    {
                        if((DateTime.Now.Year - 1) != year)
                        {
                            if (DateTime.Now.Year != year)
                            {
                                continue;
                            }
                        }
                    }

                    // Types outside these three keep the Title default but are still added to the
                    // list.
                    switch (award.Type)
                    {
                        case "presidentsawardimage":
                          award.Title = "President's Award";
                          break;
                        case "foundersawardimage":
                          award.Title = "RENVEDOR Founder's Award";
                          break;
                        case "koaoftheyearimage":
                          award.Title = "Campground of the Year";
                          break;
                    } 

                    // This is done to make sure the award lists properly and does not dupicate the award year with two foundersawards or presidentsawards
                    if ((award.Type == "foundersawardimage" && foundersYear) || (award.Type == "presidentsawardimage" && presidentsYear))
                    {

                    } else
                    {
                        // Reached for every award that passed the year filter and is not a repeat
                        // of a founders or presidents award. Among those two kinds, the first in
                        // document order wins.
                        campground.Awards.Add(award);
                        if (award.Type == "foundersawardimage") foundersYear = true;
                        if (award.Type == "presidentsawardimage") presidentsYear = true;
                    }
                }
            }

            // Always created so callers can read Description without a null check. When
            // marketingmessage exists, its description child is required.
            campground.MarketingMessage = new MarketingMessage();
            if (xeCampground.Elements("marketingmessage").Any())
            {
                campground.MarketingMessage.Description = xeCampground.Element("marketingmessage").Element("description").Value.Trim();
            }

            return campground;
        }

        /// <summary>
        /// ConstructCampgroundList
        /// </summary>
        /// <param name="xdCampgrounds">Campgrounds loaded into memory as an XDocument</param>
        /// <param name="sKeyword">Keyword to filter on</param>
        /// <returns>List of partial Campground objects</returns>
        /// <Description>Constructs a new list of campground objects</Description>
        /// <Date>June 29, 2012</Date>
        public static List<Campground> ConstructByCampgroundNameSearch(XDocument xdCampgrounds, string sKeyword)
        {

            // Keeps campgrounds whose lower-cased name contains every space-separated keyword from
            // the lower-cased search text. An empty keyword matches all of them, and a null
            // keyword throws. Unlike the full Construct, CampgroundID is the raw id text, while
            // the image path uses the five-digit padded id.
            List<Campground> campgrounds = xdCampgrounds.Elements("campgrounds").Elements("campground").Where(campground => ContainsAny(campground.Element("name").Value.ToLower(),sKeyword.ToLower())).Select
                (campground => new Campground()
                {
                    CampgroundID = campground.Element("id").Value,
                    Latitude = Convert.ToDecimal(campground.Element("latitude").Value, fpUsNumberFormatProvider),
                    Longitude = Convert.ToDecimal(campground.Element("longitude").Value, fpUsNumberFormatProvider),
                    Name = campground.Element("name").Value,
                    Alias = campground.Element("alias").Value,
                    Address = campground.Element("address").Value,
                    City = campground.Element("city").Value,
                    StateProvince = campground.Element("stateprovince").Value,
                    CampgroundImage = "/content/campgroundimages/" + Convert.ToInt32(campground.Element("id").Value).ToString("D5") + "/" + campground.Element("campgroundimage").Value
                }).ToList();
            // The sort uses string.CompareTo, which is culture-sensitive under the current
            // culture. It throws if any name is null, although Element.Value never returns null.
            campgrounds.Sort(delegate(Campground c1, Campground c2) { return c1.Name.CompareTo(c2.Name); });

            return campgrounds;
        }

        /// <summary>
        /// ConstructByStateProvinceCode
        /// </summary>
        /// <param name="xdCampgrounds">Campgrounds loaded into memory as an XDocument</param>
        /// <param name="sStateProvinceCode">StateProvince Code to filter on</param>
        /// <returns>List of partial Campground objects</returns>
        /// <Description>Constructs a new list of campground objects</Description>
        /// <Date>Mar 26, 2012</Date>
        public static List<Campground> Construct(XDocument xdCampgrounds, string sStateProvinceCode)
        {

            // Keeps only campgrounds whose state code equals the argument, ignoring case, so "MN"
            // and "mn" select the same rows. The projection is the same partial Campground as the
            // keyword search.
            List<Campground> campgrounds = xdCampgrounds.Elements("campgrounds").Elements("campground").Where(campground => campground.Element("stateprovincecode").Value.ToLower() == sStateProvinceCode.ToLower()).Select
                (campground => new Campground()
                {
                    CampgroundID = campground.Element("id").Value,
                    Latitude = Convert.ToDecimal(campground.Element("latitude").Value, fpUsNumberFormatProvider),
                    Longitude = Convert.ToDecimal(campground.Element("longitude").Value, fpUsNumberFormatProvider),
                    Name = campground.Element("name").Value,
                    Alias = campground.Element("alias").Value,
                    Address = campground.Element("address").Value,
                    City = campground.Element("city").Value,
                    StateProvince = campground.Element("stateprovince").Value,
                    CampgroundImage = "/content/campgroundimages/" + Convert.ToInt32(campground.Element("id").Value).ToString("D5") + "/" + campground.Element("campgroundimage").Value
                }).ToList();
            // The result is sorted by campground name under the current culture.
            campgrounds.Sort(delegate(Campground c1, Campground c2) { return c1.Name.CompareTo(c2.Name); });
            return campgrounds;
        }
        

        /// <summary>
        /// ConstructByStateProvinceSearch
        /// </summary>
        /// <param name="xdCampgrounds">Campgrounds loaded into memory as an XDocument</param>
        /// <param name="sKeywords">Keyword to filter on</param>
        /// <returns>List of partial Campground objects</returns>
        /// <Description>Constructs a new list of campground objects</Description>
        /// <Date>June 29, 2012</Date>
        public static List<Campground> ConstructByStateProvinceSearch(XDocument xdCampgrounds, string sKeywords)
        {
            // Matches when the keyword text occurs anywhere in either the state code or the state
            // name. Short text therefore casts a wide net: "or" matches every state name
            // containing those letters.
            List<Campground> campgrounds = xdCampgrounds.Elements("campgrounds").Elements("campground").Where(campground => (campground.Element("stateprovincecode").Value.ToLower().Contains(sKeywords.ToLower()) || campground.Element("stateprovince").Value.ToLower().Contains(sKeywords.ToLower()))).Select
                (campground => new Campground()
                {
                    CampgroundID = campground.Element("id").Value,
                    Latitude = Convert.ToDecimal(campground.Element("latitude").Value, fpUsNumberFormatProvider),
                    Longitude = Convert.ToDecimal(campground.Element("longitude").Value, fpUsNumberFormatProvider),
                    Name = campground.Element("name").Value,
                    Alias = campground.Element("alias").Value,
                    Address = campground.Element("address").Value,
                    City = campground.Element("city").Value,
                    StateProvince = campground.Element("stateprovince").Value,
                    CampgroundImage = "/content/campgroundimages/" + Convert.ToInt32(campground.Element("id").Value).ToString("D5") + "/" + campground.Element("campgroundimage").Value
                }).ToList();
            // The same name sort as the other list builders.
            campgrounds.Sort(delegate(Campground c1, Campground c2) { return c1.Name.CompareTo(c2.Name); });
            return campgrounds;
        }
        #endregion

        #region Helper methods - Private

        /// <summary>
        /// GetCampgroundAmenities
        /// </summary>
        /// <param name="xeCampground">Campground xml element</param>
        /// <returns>Amenities object</returns>
        /// <Description>Gets the Amenities object within the Campground.</Description>
        /// <Date>Nov 9, 2012</Date>
        private static Amenities GetCampgroundAmenities(XElement xeCampground)
        {
            // Reads the required amenities element. Tri-state amenities go through
            // GetAmenityValue, plain flags through IsPresent, and numbers and dates through
            // Convert, and a missing child counts as empty.
            Amenities amenities = new Amenities();
            string sValue = string.Empty;
            // The en-US date format is used for the pool open and close dates read below.
            IFormatProvider dtUsDtFormatProvider = new CultureInfo("en-US").DateTimeFormat;
            XElement xeAmenities = xeCampground.Element("amenities");

            sValue = xeAmenities.Elements("bicyclerentals").Any() ? xeAmenities.Element("bicyclerentals").Value.Trim() : string.Empty;
            amenities.BicycleRentals = GetAmenityValue(sValue);
            sValue = xeAmenities.Elements("cabletv").Any() ? xeAmenities.Element("cabletv").Value.Trim() : string.Empty;
            amenities.CableTv = GetAmenityValue(sValue);
            amenities.ElectricTent = IsPresent(xeAmenities.Elements("electrictent").Any() ? xeAmenities.Element("electrictent").Value.Trim() : string.Empty);
            amenities.EntranceGate = IsPresent(xeAmenities.Elements("entrancegate").Any() ? xeAmenities.Element("entrancegate").Value.Trim() : string.Empty);
            sValue = xeAmenities.Elements("firewood").Any() ? xeAmenities.Element("firewood").Value.Trim() : string.Empty;
            amenities.Firewood = GetAmenityValue(sValue);
            sValue = xeAmenities.Elements("fishing").Any() ? xeAmenities.Element("fishing").Value.Trim() : string.Empty;
            amenities.Fishing = GetAmenityValue(sValue);
            sValue = xeAmenities.Elements("hottubsauna").Any() ? xeAmenities.Element("hottubsauna").Value.Trim() : string.Empty;
            amenities.HotTubSauna = GetAmenityValue(sValue);
            amenities.KampingKitchen = IsPresent(xeAmenities.Elements("kampingkitchen").Any() ? xeAmenities.Element("kampingkitchen").Value.Trim() : string.Empty);
            sValue = xeAmenities.Elements("lpgas").Any() ? xeAmenities.Element("lpgas").Value.Trim() : string.Empty;
            amenities.LpGas = GetAmenityValue(sValue);
            // The conditional has type string, so a missing element passes a null string.
            // Convert.ToInt32 turns that into 0, but an element that is present and empty throws
            // FormatException.
            amenities.MaxAmp = Convert.ToInt32(xeAmenities.Elements("maxamp").Any() ? xeAmenities.Element("maxamp").Value.Trim() : null);
            amenities.MaxLength = Convert.ToInt32(xeAmenities.Elements("maxlength").Any() ? xeAmenities.Element("maxlength").Value.Trim() : null);
            sValue = xeAmenities.Elements("minigolf").Any() ? xeAmenities.Element("minigolf").Value.Trim() : string.Empty;
            amenities.MiniGolf = GetAmenityValue(sValue);
            amenities.Pavilion = IsPresent(xeAmenities.Elements("pavilion").Any() ? xeAmenities.Element("pavilion").Value.Trim() : string.Empty);
            amenities.Pool = IsPresent(xeAmenities.Elements("pool").Any() ? xeAmenities.Element("pool").Value.Trim() : string.Empty);
            // A missing pool date passes a null string, which Convert.ToDateTime turns into
            // DateTime.MinValue. Present text that is not a date throws, unlike the lenient season
            // parsing.
            amenities.PoolCloseDate = Convert.ToDateTime(xeAmenities.Elements("poolclosedate").Any() ? xeAmenities.Element("poolclosedate").Value.Trim() : null, dtUsDtFormatProvider);
            amenities.PoolOpenAllYear = IsPresent(xeAmenities.Elements("poolopenallyear").Any() ? xeAmenities.Element("poolopenallyear").Value.Trim() : string.Empty);
            amenities.PoolOpenDate = Convert.ToDateTime(xeAmenities.Elements("poolopendate").Any() ? xeAmenities.Element("poolopendate").Value.Trim() : null, dtUsDtFormatProvider);
            amenities.RvRental = IsPresent(xeAmenities.Elements("rvrental").Any() ? xeAmenities.Element("rvrental").Value.Trim() : string.Empty);
            sValue = xeAmenities.Elements("snackbarfood").Any() ? xeAmenities.Element("snackbarfood").Value.Trim() : string.Empty;
            amenities.SnackbarFood = GetAmenityValue(sValue);
            sValue = xeAmenities.Elements("telephone").Any() ? xeAmenities.Element("telephone").Value.Trim() : string.Empty;
            amenities.Telephone = GetAmenityValue(sValue);
            sValue = xeAmenities.Elements("toursshuttle").Any() ? xeAmenities.Element("toursshuttle").Value.Trim() : string.Empty;
            amenities.ToursShuttle = GetAmenityValue(sValue);
            sValue = xeAmenities.Elements("wirelessinternet").Any() ? xeAmenities.Element("wirelessinternet").Value.Trim() : string.Empty;
            amenities.WirelessInternet = GetAmenityValue(sValue);

            amenities.Items = new List<AmenityItem>();
            AmenityItem ai;
            // The items list is always created and stays empty without an items element. Each
            // amenityitem needs both item and description children.
            if (xeAmenities.Elements("items").Any())
            {
                foreach (XElement xe in xeAmenities.Element("items").Elements("amenityitem").Select(el => el))
                {
                    ai = new AmenityItem();
                    ai.Item = xe.Element("item").Value.ToString();
                    ai.Description = xe.Element("description").Value.ToString();
                    amenities.Items.Add(ai);
                }
            }

            return amenities;
        }

        /// <summary>
        /// GetCampgroundAmenities
        /// </summary>
        /// <param name="lAmenities">List of strings representing amenities</param>
        /// <returns>Amenities object</returns>
        /// <Description>Gets the Amenities object from a list of amenities.</Description>
        /// <Date>Dec 1, 2012</Date>
        public static Amenities GetCampgroundAmenities(List<Amenity> lAmenities)
        {
            // Builds an Amenities object from display names. Each recognized name sets its field
            // to Yes or true; nothing ever produces the charge value, and the numeric and date
            // fields are never touched.
            Amenities amenities = new Amenities();

            foreach (Amenity amenity in lAmenities)
            {
                // The match is exact and case-sensitive. Unknown names are ignored, and duplicate
                // names just set the same field again.
                switch (amenity.Name)
                {
                    case "Bicycle Rentals":
                        amenities.BicycleRentals = Amenities.AMENITY_YES;
                        break;
                    case "Cable TV":
                        amenities.CableTv = Amenities.AMENITY_YES;
                        break;
                    case "Electric Tent":
                        amenities.ElectricTent = true;
                        break;
                    case "Entrance Gate":
                        amenities.EntranceGate = true;
                        break;
                    case "Firewood":
                        amenities.Firewood = Amenities.AMENITY_YES;
                        break;
                    case "Fishing":
                        amenities.Fishing = Amenities.AMENITY_YES;
                        break;
                    case "Hot Tubs/Sauna":
                        amenities.HotTubSauna = Amenities.AMENITY_YES;
                        break;
                    case "Kamping Kitchen":
                        amenities.KampingKitchen = true;
                        break;
                    case "Propane":
                        amenities.LpGas = Amenities.AMENITY_YES;
                        break;
                    case "Mini Golf":
                        amenities.MiniGolf = Amenities.AMENITY_YES;
                        break;
                    case "Pavilion":
                        amenities.Pavilion = true;
                        break;
                    case "Pool":
                        amenities.Pool = true;
                        break;
                    case "RV Rental":
                        amenities.RvRental = true;
                        break;
                    case "Snackbar Food":
                        amenities.SnackbarFood = Amenities.AMENITY_YES;
                        break;
                    case "Telephone":
                        amenities.Telephone = Amenities.AMENITY_YES;
                        break;
                    case "Tours Shuttle":
                        amenities.ToursShuttle = Amenities.AMENITY_YES;
                        break;
                    case "Wi-Fi":
                        amenities.WirelessInternet = Amenities.AMENITY_YES;
                        break;
                }
            }

            return amenities;
        }


        /// <summary>
        /// ContainsAny
        /// </summary>
        /// <param name="sSearchValue">A string value to search against</param>
        /// <param name="sKeywords">A string of keywords separated by ' ', must contain all</param>
        /// <returns>Boolean</returns>
        /// <Description>Determines if all keywords are found.</Description>
        /// <Date>June 29, 2012</Date>
        public static bool ContainsAny(string sSearchValue, string sKeywords)
        {
            // Splitting on single spaces keeps empty tokens. "a  b" yields "a", "", "b", and the
            // empty token matches anything, so doubled spaces never exclude a result.
            string[] sKeywordArray = sKeywords.Split(' ');
            foreach (string sKeyword in sKeywordArray)
                if (!sSearchValue.Contains(sKeyword)) return false;
            return true;
        }

         /// <summary>
         /// IsPresent
         /// </summary>
         /// <param name="sValue">A string value</param>
         /// <returns>Boolean</returns>
         private static bool IsPresent(string sValue)
         {
             // True for "charge", "nocharge" or "yes" in any case, so a paid amenity still counts
             // as present. Empty or other text gives false.
             return (IsCharge(sValue) || sValue.ToLower() == "nocharge" || sValue.ToLower() == "yes");
         }

        /// <summary>
        /// GetAmenityValue
        /// </summary>
        /// <param name="sValue">An amenity value</param>
        /// <returns>Integer</returns>
         private static int GetAmenityValue(string sValue)
         {
             // Starts at the no value, so empty or unrecognized text such as "maybe" yields no.
             int iAmenity = Amenities.AMENITY_NO;
             // "charge" in any case gives the charge value. "nocharge" or "yes" below gives the
             // yes value, because a free amenity is reported as simply available.
             if (sValue.ToLower() == "charge") iAmenity = Amenities.AMENITY_CHARGE;
             if (sValue.ToLower() == "nocharge" || sValue.ToLower() == "yes") iAmenity = Amenities.AMENITY_YES;

             return iAmenity;
         }
        /// <summary>
        /// IsCharge
        /// </summary>
        /// <param name="sValue">A string value</param>
        /// <returns>Boolean</returns>
         private static bool IsCharge(string sValue)
         {
             // Comparison is case-insensitive through ToLower, so "Charge" also counts. A null
             // argument would throw, which is why callers pass string.Empty for missing elements.
             return (sValue.ToLower() == "charge");
         }

        #endregion
    }
}
