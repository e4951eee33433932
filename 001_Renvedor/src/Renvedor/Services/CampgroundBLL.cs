using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Globalization;

using Renvedor.Mobile.Models.Factories;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Business;

namespace Renvedor.Mobile.Models
{
    /// <summary>
    /// Campground data read from XML files: a campgrounds index, a separate test index searched
    /// only by alias, one file per campground named by its five-digit ID, and review summaries.
    /// Campground lists are cached statically, while per-campground details are read from file on
    /// every call.
    /// </summary>
    public class CampgroundsBLL
    {
        private ContentProfile _cpProfile;
        /// <summary>
        /// These caches are shared by all instances: one holds fully loaded campgrounds, the other
        /// lookup entries. Null means not yet built. ClearCampgroundCache resets both, and the next
        /// access rebuilds from the files. Keys are integer IDs, so "00042" is stored under 42.
        /// </summary>
        private static Dictionary<int, Campground> CampgroundsFullData = null;
        private static Dictionary<int, Campground> Campgrounds = null;
        /// <summary>
        /// Coordinates are parsed with en-US number rules, so a decimal point reads the same
        /// whatever the device culture.
        /// </summary>
        private IFormatProvider _fpUsFormatProvider = (new CultureInfo("en-US")).NumberFormat;

        public string _sCampgroundXmlLocation;
        public string _sCampgroundsXmlLocation;
        public string _sTestCampgroundsXmlLocation;
        public string _sCampgroundReviewSummariesXmlLocation;

        /// <summary>
        /// Paths are copied once here, so later changes to the profile's path properties are not
        /// seen by this instance.
        /// </summary>
        public CampgroundsBLL(ContentProfile cpProfile)
        {
            this._cpProfile = cpProfile;
            _sCampgroundXmlLocation = _cpProfile.CampgroundXmlLocation;
            _sCampgroundsXmlLocation = _cpProfile.CampgroundsXmlLocation;
            _sTestCampgroundsXmlLocation = _cpProfile.TestCampgroundsXmlLocation;
            _sCampgroundReviewSummariesXmlLocation = _cpProfile.CampgroundReviewSummariesXmlLocation;
        }

        public CampgroundsBLL(IContentProfileFactory cpProfileFactory)
        {
            this._cpProfile = cpProfileFactory.Construct();
            _sCampgroundXmlLocation = _cpProfile.CampgroundXmlLocation;
            _sCampgroundsXmlLocation = _cpProfile.CampgroundsXmlLocation;
            _sTestCampgroundsXmlLocation = _cpProfile.TestCampgroundsXmlLocation;
            _sCampgroundReviewSummariesXmlLocation = _cpProfile.CampgroundReviewSummariesXmlLocation;
        }

        /// <summary>
        /// This is static, so it clears the caches for every instance.
        /// </summary>
        public static void ClearCampgroundCache()
        {
            CampgroundsFullData = null;
            Campgrounds = null;
        }

        /// <summary>
        /// Returns null when the file is missing. XDocument.Load throws on malformed XML, and that
        /// is not caught here.
        /// </summary>
        private XDocument GetCampgroundsXmlFile()
        {
            XDocument xmlCampgrounds = null;
            if (File.Exists(_sCampgroundsXmlLocation))
            {
                Console.WriteLine("this._sCampgroundsXmlLocation: Exists");
                xmlCampgrounds = XDocument.Load(this._sCampgroundsXmlLocation);
            }
            else
            {
                Console.WriteLine("this._sCampgroundsXmlLocation: Does Not Exist");
            }

            return xmlCampgrounds;
        }

        private XDocument GetCampgroundXmlFile(string sCampgroundID)
        {
            // IDs arrive already padded, so campground 42 is read from "00042.xml" inside the
            // campground folder.
            string sCampgroundXMLFile = Path.Combine(this._sCampgroundXmlLocation, sCampgroundID + ".xml");
            XDocument xmlCampground = null;
            if (File.Exists(sCampgroundXMLFile))
                xmlCampground = XDocument.Load(sCampgroundXMLFile);
            return xmlCampground;
        }
         
        private XDocument GetTestCampgroundsXmlFile()
        {
            XDocument xmlCampgrounds = null;
            if (File.Exists(this._sTestCampgroundsXmlLocation))
                xmlCampgrounds = XDocument.Load(this._sTestCampgroundsXmlLocation);

            return xmlCampgrounds;
        }
         
        /// <summary>
        /// Constructs the content path based on the content profile.
        /// </summary>
        /// <param name="sWebsiteUrl"></param>
        /// <param name="sCampgroundAlias"></param>
        /// <returns></returns>
        public static string GetContentPath(string sWebsiteUrl, string sCampgroundAlias)
        {
            // The alias is inserted as given, not lowercased or encoded: "pine-lake" gives
            // "/content/campgrounds/pine-lake/".
            return "/content/campgrounds/" + sCampgroundAlias + "/";
        }

        /// <summary>
        /// Builds the lookup cache on first use.
        /// </summary>
        private bool IsCurrentRenvedorCampground(int iCampgroundID)
        {
            bool bIsCurrentRenvedorCampground = false;

            if (Campgrounds == null)
                Campgrounds = this.BuildCampgrounds(false);

            if (Campgrounds != null)
                bIsCurrentRenvedorCampground = Campgrounds.ContainsKey(iCampgroundID);

            return bIsCurrentRenvedorCampground;
        }

        /// <summary>
        /// Returns the campground object using the supplied ID.
        /// </summary>
        /// <param name="iCampgroundID"></param>
        /// <returns></returns>
        public Campground GetCampground(int iCampgroundID)
        {
            Campground cCampground = null;

            // Only IDs present in the lookup cache built from the main campgrounds file pass this
            // check. Any other ID returns null without reading a campground file.
            if (IsCurrentRenvedorCampground(iCampgroundID))
            {
                // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
                String sCampgroundID = iCampgroundID.ToString("D5");
                // load the xml content for the requested campground.
                XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

                if (xmlCampground != null)
                {
                    // create a new campground that will be populated and returned.
                    XElement xmlCampgrounds = xmlCampground.Root;

                    // If construction throws, null is returned. If a populate step throws
                    // afterwards, the campground is still returned, without the data that step
                    // would have set.
                    try
                    {
                        cCampground = CampgroundFactory.Construct(xmlCampgrounds);
                        this.PopulateReviews(cCampground);
                        this.PopulateFavorites(cCampground);
                    }
                    catch
                    {
                    }
                }
            }

            return cCampground;
        }

        public Campground GetCampground(string sCampgroundAlias)
        {
            Campground cCampground = null;

            int iCampgroundID = this.GetCampgroundID(sCampgroundAlias);
            if (iCampgroundID != 0)
            {
                cCampground = this.GetCampground(iCampgroundID);
            }
    
            return cCampground;
        }

        public int GetCampgroundID(string sCampgroundAlias)
        {
            int iCampgroundID = 0;
            XDocument xmlCampgrounds = this.GetCampgroundsXmlFile();

            String sCampgroundID = "";
            try
            {
                // The input alias is lowercased but the XML value is not, so stored aliases must
                // be lowercase to match. No match, a missing element or a missing file all throw
                // inside the try and end as "0".
                sCampgroundID = xmlCampgrounds
                    .Elements("campgrounds").Elements("campground")
                    .Where(x => x.Element("alias").Value == sCampgroundAlias.ToLower())
                    .FirstOrDefault().Element("id").Value.Trim();
            }
            catch (Exception)
            {
                sCampgroundID = "0";
            }

            // The test file is searched only after the main file fails, using the same rules.
            if (sCampgroundID == "0")
            {
               xmlCampgrounds = this.GetTestCampgroundsXmlFile();
                try
                {
                    sCampgroundID = xmlCampgrounds
                        .Elements("campgrounds").Elements("campground")
                        .Where(x => x.Element("alias").Value == sCampgroundAlias.ToLower())
                        .FirstOrDefault().Element("id").Value.Trim();
                }
                catch (Exception)
                {
                    sCampgroundID = "0";
                }
            }

            // 0 is the not-found value, and a non-numeric id also ends as 0. GetCampground(string)
            // treats 0 as no campground.
            if (!int.TryParse(sCampgroundID, out iCampgroundID))
            {
                iCampgroundID = 0;
            }

            return iCampgroundID;
        }

        public List<Campground> GetCampgrounds(CampgroundFilter cfFilter)
        {
            return GetCampgrounds(false, cfFilter);
        }

        public List<Campground> GetCampgrounds(bool bIncludeAllData)
        {
            return GetCampgrounds(bIncludeAllData, null);
        }

        /// <summary>
        /// The filter ID is resolved through PreferencesBLL before the list is built.
        /// </summary>
        public List<Campground> GetCampgrounds(bool bIncludeAllData, int iFilterID)
        {
            var pbllBLL = new PreferencesBLL(_cpProfile);
            var cfFilter = pbllBLL.GetCampgroundFilter(iFilterID);

            return GetCampgrounds(bIncludeAllData, cfFilter);
        }

        public List<Campground> GetCampgrounds(bool bIncludeAllData, CampgroundFilter cfFilter)
        {
            List<Campground> lCampgrounds = null;

            // The list is new, but its Campground objects are the cached ones. Favorite flags set
            // below and distances set elsewhere therefore stay on the cache for later callers.
            // Sorting and filtering affect only this list.
            lCampgrounds = BuildCampgrounds(bIncludeAllData).Values.ToList();

            // Putting GetCampgrounds into favorites if they are
            PopulateFavorites(lCampgrounds);

            if (cfFilter != null)
            {                
                var bllCampgroundFilter = new CampgroundFilterBLL(_cpProfile);
                // The filter's return value is not used, so any effect has to land on lCampgrounds
                // itself.
                bllCampgroundFilter.FilterCampgrounds(lCampgrounds, cfFilter);
            }

            // String CompareTo uses the current culture. A null Name on the left-hand campground
            // throws.
            lCampgrounds.Sort((c1, c2) => c1.Name.CompareTo(c2.Name));

            return lCampgrounds;
        }

        public void PreloadCampgrounds(bool bIncludeAllData)
        {
            // && binds tighter than ||, so this reads as (full data wanted and its cache empty) or
            // (lookup data wanted and its cache empty).
            if (bIncludeAllData && CampgroundsFullData == null
                || (!bIncludeAllData) && Campgrounds == null)
            {
                this.BuildCampgrounds(bIncludeAllData);
            }
        }

        /// <summary>
        /// Builds a cache on first use and returns the same dictionary afterwards. The cache field
        /// is assigned only after the loop and review pass finish, so an exception leaves it null
        /// and the next call tries again. A missing campgrounds file makes the Elements call throw,
        /// and a repeated ID makes Add throw.
        /// </summary>
        private Dictionary<int, Campground> BuildCampgrounds(bool bIncludeAllData)
        {
            Dictionary<int, Campground> dict;

            if (bIncludeAllData)
            {
                if (CampgroundsFullData == null)
                {
                    dict = new Dictionary<int, Campground>();

                    int iCampgroundID = 0;
                    foreach (XElement xCampground in GetCampgroundsXmlFile().Elements("campgrounds").Elements("campground").Select(x => x))
                    {
                        // A non-numeric id throws FormatException here, and it is not caught.
                        iCampgroundID = Convert.ToInt32(xCampground.Element("id").Value.Trim());
                        // GetCampground builds the lookup cache first if it is empty, so a full
                        // build always builds both caches. It also reads each campground file and
                        // skips any campground that comes back null.
                        Campground cFullCampground = this.GetCampground(iCampgroundID);
                        if (cFullCampground != null)
                            dict.Add(iCampgroundID, cFullCampground);
                    }

                    // GetCampground has already filled reviews one campground at a time. This pass
                    // loads all summaries once and sets them again.
                    this.PopulateReviews(dict.Values.ToList());

                    CampgroundsFullData = dict;
                }
                else
                {
                    dict = CampgroundsFullData;
                }
            }
            else
            {
                if (Campgrounds == null)
                {
                    dict = new Dictionary<int, Campground>();
                    // build the campgrounds xml document.
                    IEnumerable<XElement> campgrounds = GetCampgroundsXmlFile().Elements("campgrounds").Elements("campground").Select(x => x);
                    Campground currentCampground = null;
                    foreach (XElement xCampground in campgrounds)
                    {
                        currentCampground = CampgroundLookupFactory.Construct(xCampground);
                        if (currentCampground != null)
                        {
                            dict.Add(Convert.ToInt32(currentCampground.CampgroundID), currentCampground);
                        }
                    }

                    this.PopulateReviews(dict.Values.ToList());

                    Campgrounds = dict;
                }
                else
                {
                    dict = Campgrounds;
                }

            }

            return dict;
        }

        public List<Campground> GetNearbyCampgrounds(Position pCurrentPostion, DistanceType dtDistanceType, int iDistance, bool bIncludeAllData)
        {
            return this.GetNearbyCampgrounds(pCurrentPostion, dtDistanceType, iDistance, bIncludeAllData, null);
        }

        public List<Campground> GetNearbyCampgrounds(Position pCurrentPostion, DistanceType dtDistanceType, int iDistance, bool bIncludeAllData, int iFilterID)
        {
            var pbllBLL = new PreferencesBLL(_cpProfile);
            var cfFilter = pbllBLL.GetCampgroundFilter(iFilterID);

            return this.GetNearbyCampgrounds(pCurrentPostion, dtDistanceType, iDistance, bIncludeAllData, cfFilter);
        }

        public List<Campground> GetNearbyCampgrounds(Position pCurrentPostion, DistanceType dtDistanceType, int iDistance, bool bIncludeAllData, CampgroundFilter cfFilter)
        {
            // Get a list of all of the campgrounds we know about.
            List<Campground> lCampgroundsInMiles = BuildCampgrounds(bIncludeAllData).Values.ToList();

            // create another list that will be populated.
            List<Campground> lCampgrounds = new List<Campground>();

            Haversine hHaversine = new Haversine();
            Position pCampgroundPosition = new Position();

            foreach (Campground cCampground in lCampgroundsInMiles)
            {
                pCampgroundPosition = new Position();
                // A null coordinate converts to 0. Text that is not a number in en-US form throws
                // FormatException.
                pCampgroundPosition.Latitude = Convert.ToDouble(cCampground.Latitude, _fpUsFormatProvider); ;
                pCampgroundPosition.Longitude = Convert.ToDouble(cCampground.Longitude, _fpUsFormatProvider);

                cCampground.DistanceFromCurrentLocation = hHaversine.Distance(pCurrentPostion, pCampgroundPosition, dtDistanceType);

                // The comparison is strictly less than iDistance, in the units of dtDistanceType,
                // so a campground exactly at the limit is left out. The distance is written on
                // every cached campground checked, not only on those returned.
                if (cCampground.DistanceFromCurrentLocation < iDistance)
                    lCampgrounds.Add(cCampground);
            }

            PopulateReviews(lCampgrounds);

            // Putting GetNearbyCampgrounds into favorites if they are
            PopulateFavorites(lCampgrounds);

            // With a filter, no distance sort is done here, so order comes from the cache and
            // whatever the filter does.
            if (cfFilter != null)
            {
                var bllCampgroundFilter = new CampgroundFilterBLL(_cpProfile);
                bllCampgroundFilter.FilterCampgrounds(lCampgrounds, cfFilter);
            }
            else
            {
                // sort the list by the closest campgrounds to the furthest away from the current location.
                lCampgrounds.Sort((c1, c2) => c1.DistanceFromCurrentLocation.CompareTo(c2.DistanceFromCurrentLocation));
            }
            // return the list of populated campgrounds.
            return lCampgrounds;
        }

        /// <summary>
        /// Sets the distance on each campground in place and, unless bSort is false, sorts the
        /// given list nearest first. The same list is returned.
        /// </summary>
        public List<Campground> PopulateNearbyStatus(List<Campground> lCampgrounds, Position pCurrentPostion, DistanceType dtDistanceType, bool bSort = true)
        {
            Haversine hHaversine = new Haversine();
            Position pCampgroundPosition = new Position();

            foreach (Campground cCampground in lCampgrounds)
            {
                pCampgroundPosition = new Position();
                pCampgroundPosition.Latitude = Convert.ToDouble(cCampground.Latitude, _fpUsFormatProvider); ;
                pCampgroundPosition.Longitude = Convert.ToDouble(cCampground.Longitude, _fpUsFormatProvider);

                cCampground.DistanceFromCurrentLocation = hHaversine.Distance(pCurrentPostion, pCampgroundPosition, dtDistanceType);
            }

            if (bSort)
                // sort the list by the closest campgrounds to the furthest away from the current location.
                lCampgrounds.Sort((c1, c2) => c1.DistanceFromCurrentLocation.CompareTo(c2.DistanceFromCurrentLocation));

            // return the list of populated campgrounds.
            return lCampgrounds;
        }

        public void PopulateReviews(Campground cCampground)
        {
            if (cCampground != null)
            {
                ReviewsBLL rbll = new ReviewsBLL(_sCampgroundReviewSummariesXmlLocation);

                ReviewSummary rSummary = rbll.GetReviewSummary(Convert.ToInt32(cCampground.CampgroundID));

                if (rSummary != null)
                {
                    cCampground.RatingsAverage = rSummary.AverageRating;
                    cCampground.RatingsCount = rSummary.RatingsCount;
                }
            }
        }

        /// <summary>
        /// Loads all review summaries once for the whole list, whereas the single-campground
        /// overload builds a reader per call. Campgrounds without a summary keep their existing
        /// ratings.
        /// </summary>
        public void PopulateReviews(List<Campground> lCampgrounds)
        {
            ReviewsBLL rbll = new ReviewsBLL(_sCampgroundReviewSummariesXmlLocation);

            Dictionary<int, ReviewSummary> dictReviewSummary = rbll.GetReviewSummaries();

            foreach (Campground cCampground in lCampgrounds)
            {                
                if (dictReviewSummary.ContainsKey(Convert.ToInt32(cCampground.CampgroundID)))
                {
                    ReviewSummary rSummary = dictReviewSummary[Convert.ToInt32(cCampground.CampgroundID)];
                    if (rSummary != null)
                    {
                        cCampground.RatingsAverage = rSummary.AverageRating;
                        cCampground.RatingsCount = rSummary.RatingsCount;
                    }
                }                
            }
        }

        public void PopulateFavorites(Campground cCampground)
        {
            if (cCampground != null)
            {
                if (_cpProfile.IsPreferencesAvailable)
                {
                    var pbllBLL = new PreferencesBLL(_cpProfile);
                    var lFavoriteCampgrounds = pbllBLL.GetFavoriteCampgrounds();

                    int iCampgroundID = Convert.ToInt32(cCampground.CampgroundID);

                    var fcFound = lFavoriteCampgrounds.Find(c => c.CampgroundID == iCampgroundID);

                    if (fcFound != null)
                    {
                        cCampground.IsFavorite = true;
                    }
                }
            }
        }

        /// <summary>
        /// This only ever sets IsFavorite to true and never clears it. Nothing happens when
        /// preferences are unavailable.
        /// </summary>
        public void PopulateFavorites(List<Campground> lCampgrounds)
        {
            if (_cpProfile.IsPreferencesAvailable)
            {
                var pbllBLL = new PreferencesBLL(_cpProfile);
                var lFavoriteCampgrounds = pbllBLL.GetFavoriteCampgrounds();

                foreach (FavoriteCampground fcCampground in pbllBLL.GetFavoriteCampgrounds())
                {
                    // The favorite ID is formatted as five digits and compared with the
                    // CampgroundID string, so favorite 42 matches only "00042". The
                    // single-campground overload compares integers instead.
                    Campground cFoundCampground = lCampgrounds.Find(e => e.CampgroundID == fcCampground.CampgroundID.ToString("D5"));

                    if (cFoundCampground != null)
                    {
                        cFoundCampground.IsFavorite = true;
                    }
                }
            }
        }

        /// <summary>
        /// Get a list of all of the campgrounds.
        /// </summary>
        /// <returns>
        /// The list of campgrounds.
        /// </returns>
        public List<Campground> GetCampgrounds()
        {
            return GetCampgrounds(false, null);
        }

        public List<Campground> GetCampgrounds(int iFilterID)
        {
            return GetCampgrounds(false, iFilterID);
        }

        /// <summary>
        /// sName must name a public instance property of the object's type; otherwise GetProperty
        /// returns null and the call throws. A null property value yields an empty string.
        /// </summary>
        private string GetPropertyValue(object oObject, string sName)
        {
            string sValue = "";
            object o = oObject.GetType().GetProperty(sName).GetValue(oObject, null);
            if (o != null)
            {
                sValue = o.ToString();
            }
            return sValue;
        }

        /// <summary>
        /// Get all campgrounds for a particular state.
        /// </summary>
        /// <param name="sStateProvinceCode">
        /// The state or province code.
        /// </param>
        /// <returns>
        /// The list of campgrounds.
        /// </returns>
        /// <remarks>
        /// The xml format doesn't support this so we have to iterate through each one to fetch data.  
        /// </remarks>
        public List<Campground> GetCampgrounds(String sStateProvinceCode)
        {
            // Reads files directly, without the caches or the lookup check, and fills no reviews
            // or favorites.
            List<Campground> lCampgrounds = new List<Campground>();
            // build the campgrounds xml document.
            XDocument xmlCampgrounds = GetCampgroundsXmlFile();
            // The code is uppercased before comparison, so stored codes must be uppercase. A null
            // code throws.
            sStateProvinceCode = sStateProvinceCode.ToUpper();
            foreach (string sCampgroundID in xmlCampgrounds.Elements("campgrounds")
                .Elements("campground")
                .Where(x => x.Element("stateprovincecode").Value == sStateProvinceCode)
                .Select(x => x.Element("id").Value.Trim()))
            {
                // Re-pads the ID for the file name: "42" becomes 42 and then "00042".
                string sNormalizedCampgroundID = Convert.ToInt32(sCampgroundID).ToString("D5");

                // create a new campground that will be populated and returned.
                XDocument xmlCampground = GetCampgroundXmlFile(sNormalizedCampgroundID);

                if (xmlCampground != null)
                {
                    XElement xmlCampgroundRoot = xmlCampground.Root;
                    lCampgrounds.Add(CampgroundFactory.Construct(xmlCampgroundRoot));
                }
            }

            lCampgrounds.Sort((c1, c2) => c1.Name.CompareTo(c2.Name));

            return lCampgrounds;
        }

        public List<HotDeal> GetCampgroundHotDeals(int iCampgroundID)
        {
            List<HotDeal> lHotDeals = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lHotDeals = HotDealFactory.Construct(xmlCampground.Root);
            }

            return lHotDeals;
        }

        public HotDeal GetCampgroundHotDeal(int iCampgroundID, string sHotDealCode)
        {
            HotDeal hdHotDeal = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                var lHotDeals = HotDealFactory.Construct(xmlCampground.Root);

                if (lHotDeals != null && lHotDeals.Count > 0)
                {
                    hdHotDeal = lHotDeals.Find(m => m.Code == sHotDealCode);
                }
            }

            return hdHotDeal;
        }

        public PaginatedList<CampgroundHotDeal> GetCampgroundsHotDeals(List<Campground> cCampgrounds, int iPage, int iPageSize, int iPageLimit)
        {
            List<CampgroundHotDeal> lCampgroundHotDeals = new List<CampgroundHotDeal>();

            foreach (Campground cCampground in cCampgrounds)
            {
                List<HotDeal> lHotDeals = new List<HotDeal>();
                // Each campground's file is read on every call, and nothing here is cached.
                lHotDeals = this.GetCampgroundHotDeals(Convert.ToInt32(cCampground.CampgroundID));

                if (lHotDeals != null && lHotDeals.Count > 0)
                {
                    // Only deals with DisplayHotDeal set are kept, with the soonest ValidEndDate
                    // first. Entries stay grouped by campground in input order.
                    lHotDeals = lHotDeals.Where(hotdeal => hotdeal.DisplayHotDeal).OrderBy(hotdeal => hotdeal.ValidEndDate).ToList();

                    foreach (HotDeal hdHotDeal in lHotDeals)
                    {
                        CampgroundHotDeal cgCampgroundHotDeal = new CampgroundHotDeal();
                        cgCampgroundHotDeal.CampgroundID = Convert.ToInt32(cCampground.CampgroundID);
                        cgCampgroundHotDeal.Alias = cCampground.Alias;
                        cgCampgroundHotDeal.Name = cCampground.Name;
                        cgCampgroundHotDeal.HotDeal = hdHotDeal;
                        lCampgroundHotDeals.Add(cgCampgroundHotDeal);
                    }
                }
            }

            PaginatedList<CampgroundHotDeal> paginatedlist = new PaginatedList<CampgroundHotDeal>(lCampgroundHotDeals, iPage, iPageSize, iPageLimit);

            return paginatedlist;
        }

        /// <summary>
        /// iHotDealCountLimit caps deals per campground, while iTotalCampgroundsLimit caps the
        /// combined entries, not campgrounds. Three campgrounds with two deals each and a total
        /// limit of 4 give the two deals of the first two campgrounds.
        /// </summary>
        public List<CampgroundHotDeal> GetCampgroundsHotDeals(List<Campground> cCampgrounds, int iHotDealCountLimit, int iTotalCampgroundsLimit)
        {
            List<CampgroundHotDeal> lCampgroundHotDeals = new List<CampgroundHotDeal>();

            foreach (Campground cCampground in cCampgrounds)
            {
                List<HotDeal> lHotDeals = new List<HotDeal>();
                lHotDeals = this.GetCampgroundHotDeals(Convert.ToInt32(cCampground.CampgroundID));

                if (lHotDeals != null && lHotDeals.Count > 0)
                {
                    lHotDeals = lHotDeals.Where(hotdeal => hotdeal.DisplayHotDeal).OrderBy(hotdeal => hotdeal.ValidEndDate).Take(iHotDealCountLimit).ToList();

                    foreach (HotDeal hdHotDeal in lHotDeals)
                    {
                        CampgroundHotDeal cgCampgroundHotDeal = new CampgroundHotDeal();
                        cgCampgroundHotDeal.CampgroundID = Convert.ToInt32(cCampground.CampgroundID);
                        cgCampgroundHotDeal.Alias = cCampground.Alias;
                        cgCampgroundHotDeal.Name = cCampground.Name;
                        cgCampgroundHotDeal.HotDeal = hdHotDeal;
                        lCampgroundHotDeals.Add(cgCampgroundHotDeal);
                    }
                }
            }

            if (lCampgroundHotDeals != null && lCampgroundHotDeals.Count > iTotalCampgroundsLimit)
            {
                lCampgroundHotDeals = lCampgroundHotDeals.Take(iTotalCampgroundsLimit).ToList();
            }

            return lCampgroundHotDeals;
        }

        public List<Activity> GetCampgroundActivities(int iCampgroundID)
        {
            List<Activity> lActivities = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lActivities = ActivityFactory.Construct(xmlCampground.Root);
            }

            return lActivities;
        }

        public List<Attraction> GetCampgroundAttractions(int iCampgroundID)
        {
            List<Attraction> cmAttractions = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                cmAttractions = AttractionFactory.Construct(xmlCampground.Root);
            }

            return cmAttractions;
        }

        public List<Event> GetCampgroundEventsFeed(int iCampgroundID)
        {
            return GetCampgroundEventsFeed(iCampgroundID, null, null, null);
        }

        public List<Event> GetCampgroundEventsFeed(int iCampgroundID, Event.CategoryTypes category)
        {
            return GetCampgroundEventsFeed(iCampgroundID, null, null, category);
        }

        /// <summary>
        /// Returns one campground's events, optionally by category, expanded into per-day copies
        /// for the given window. Originals come first and copies are appended after them, and the
        /// result is not sorted. A missing campground file gives an empty list.
        /// </summary>
        public List<Event> GetCampgroundEventsFeed(int iCampgroundID, DateTime? dtStart, DateTime? dtEnd, Event.CategoryTypes? category)
        {
            List<Event> lEvents = new List<Event>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lEvents = EventFactory.Construct(xmlCampground.Root);
            }

            if (category.HasValue)
            {
                lEvents = lEvents.Where(e => e.Category == category.Value).ToList();
            }

            // Only events with both a start and an end are kept, because the steps below call
            // .Value on both.
            if (lEvents.Count() > 0)
            {
                // events cannot be created without a start and end date time, return events that do not
                // have dates associated with them
                lEvents = lEvents.Where(e => e.StartDateTime != null && e.EndDateTime != null).ToList();
            }

            // Window filtering and expansion happen only when both bounds are given. With either
            // bound null, events come back unexpanded and unfiltered by date.
            if (dtStart != null && dtEnd != null)
            {
                List<Event> expandedRecurrences = new List<Event>();
                List<Event> oneTimeRemovals = new List<Event>();

                List<DateTime> RecurringDates = new List<DateTime>();
                DateTime startDate = new DateTime();
                DateTime endDate = new DateTime();

                //Figure out the per day for the recurring events
                DateTime recurrenceStart = new DateTime();
                DateTime recurrenceEnd = new DateTime();

                int recurranceCount = 0;
                int buffer = 0;
                int fill = 0;
                string sGroup = "";

                // An event survives if any of these hold. It has explicit recurring dates and a
                // RecurringDateEnd after the window start. Its start or its end lies inside the
                // window, bounds inclusive. It spans the whole window. Or it repeats every day or
                // weekday and the window start falls between its start and RecurringDateEnd. A
                // null RecurringDateEnd makes those comparisons false.
                lEvents = lEvents.Where(e =>
                {
                    // first check recurring dates.
                    if (e.RecurringDates.Count() > 0 && e.RecurringDateEnd > dtStart.Value)
                    {
                        return true;
                    }

                    // if the event is within the current date window than it should be displayed.
                    if (e.StartDateTime >= dtStart.Value && e.StartDateTime <= dtEnd.Value)
                    {
                        return true;
                    }

                    // if the event ends within the current date window than it should be displayed.
                    if (e.EndDateTime >= dtStart.Value && e.EndDateTime <= dtEnd.Value)
                    {
                        return true;
                    }

                    // if the event starts before and ends after the current date window than it should be displayed.
                    if (dtStart.Value >= e.StartDateTime && dtEnd.Value <= e.EndDateTime)
                    {
                        return true;
                    }

                    if ((e.Recurring == Event.RecurringTypes.EveryDay || 
                         e.Recurring == Event.RecurringTypes.EveryWeekday) &&
                        dtStart.Value >= e.StartDateTime && 
                        dtStart.Value <= e.RecurringDateEnd)
                    {
                        return true;
                    }

                    return false;
                }).ToList();

                int index = 0;

                foreach (Event e in lEvents)
                {
                    // Each kept event gets a label from its position, "group-0", "group-1" and so
                    // on, and every copy made from it carries the same label. The index counts
                    // every kept event, not only recurring ones.
                    sGroup = string.Format("group-{0}", index);
                    e.Group = sGroup;

                    if (e.RecurringDates.Count() > 0)
                    {
                        // This is the number of whole days between the event's start and end,
                        // truncated. A start at 10:00 and an end two days later at 09:00 is 47
                        // hours, so each copy ends one day after its date.
                        buffer = e.EndDateTime == null ? 0 : (e.EndDateTime.Value - e.StartDateTime.Value).Days;

                        // Recurring dates are taken inclusively within the window. A copy keeps
                        // the original time of day only when HasStartTime is set. Its end is the
                        // date plus the day span, at the date's own time. Copies carry only the
                        // listed fields, so Category, Recurring and other values stay at their
                        // defaults.
                        foreach (DateTime dt in e.RecurringDates.Where(d => d >= dtStart.Value && d <= dtEnd).ToList())
                        {
                            startDate = e.HasStartTime == false ? dt : dt.Add(e.StartDateTime.Value.TimeOfDay);
                            endDate = dt.AddDays(buffer);

                            expandedRecurrences.Add(new Event()
                            {
                                EventID = e.EventID,
                                Title = e.Title,
                                StartDateTime = startDate,
                                EndDateTime = endDate,
                                HasStartTime = e.HasStartTime,
                                HasEndTime = e.HasEndTime,
                                Group = sGroup
                            });
                        }
                    }

                    // For Every Day, need to check for start time, if the start time overlaps, then we need to add a day
                    // throw them away into the recurring loop below.
                    if (e.Recurring == Event.RecurringTypes.EveryDay)
                    {
                        // When the window opens at or before the event, copies start the day after
                        // the event, since the event itself covers its first day. Otherwise they
                        // start on the window-start day, with the event's time of day added to
                        // dtStart.
                        recurrenceStart = dtStart.Value <= e.StartDateTime ? e.StartDateTime.Value.AddDays(1) : dtStart.Value.Add(e.StartDateTime.Value.TimeOfDay);
                        recurrenceEnd = dtEnd.Value;

                        // This counts whole days from the first copy to the window end, and the
                        // inclusive loop yields one more candidate than that. A first copy on
                        // Monday 18:30 with a window end of Friday 00:00 gives 3 days, so copies
                        // run Monday through Thursday.
                        recurranceCount = (recurrenceEnd - recurrenceStart).Days;

                        for (int i = 0; i <= recurranceCount; i++)
                        {
                            DateTime newRecurrenceStart = recurrenceStart.AddDays(i);
                            // Copies never go past the date of RecurringDateEnd, which must have a
                            // value for these recurrence types. Each copy is a single instant,
                            // with start equal to end.
                            if (newRecurrenceStart.Date <= e.RecurringDateEnd.Value.Date)
                            {
                                expandedRecurrences.Add(new Event()
                                {
                                    EventID = e.EventID,
                                    Title = e.Title,
                                    StartDateTime = newRecurrenceStart,
                                    EndDateTime = newRecurrenceStart,
                                    HasStartTime = e.HasStartTime,
                                    HasEndTime = e.HasEndTime,
                                    Group = sGroup
                                });
                            }
                        }
                    }

                    // For Every Weekday, need to check for start time, if the start time overlaps, then we need to add a day
                    // throw them away into the recurring loop below.
                    if (e.Recurring == Event.RecurringTypes.EveryWeekday)
                    {
                        // A weekend start is moved forward to the following Monday at the same
                        // time, so Saturday becomes Monday, two days later. This changes the event
                        // object in the list, and the next line collapses it to a single instant.
                        if (e.StartDateTime.Value.DayOfWeek == DayOfWeek.Saturday || e.StartDateTime.Value.DayOfWeek == DayOfWeek.Sunday)
                        {
                            e.StartDateTime = FindDayOfWeek(e.StartDateTime.Value, DayOfWeek.Monday);
                        }

                        e.EndDateTime = e.StartDateTime.Value;

                        recurrenceStart = dtStart.Value <= e.StartDateTime ? e.StartDateTime.Value.AddDays(1) : dtStart.Value.Add(e.StartDateTime.Value.TimeOfDay);
                        recurrenceEnd = dtEnd.Value;

                        recurranceCount = (recurrenceEnd - recurrenceStart).Days;

                        for (int i = 0; i <= recurranceCount; i++)
                        {
                            DateTime newRecurrenceStart = recurrenceStart.AddDays(i);
                            // The day count still spans weekends. Saturday and Sunday candidates
                            // are skipped here, so fewer copies come out than there are days.
                            if (newRecurrenceStart.Date <= e.RecurringDateEnd.Value.Date && newRecurrenceStart.DayOfWeek != DayOfWeek.Saturday && newRecurrenceStart.DayOfWeek != DayOfWeek.Sunday)
                            {
                                expandedRecurrences.Add(new Event()
                                {
                                    EventID = e.EventID,
                                    Title = e.Title,
                                    StartDateTime = newRecurrenceStart,
                                    EndDateTime = newRecurrenceStart,
                                    HasStartTime = e.HasStartTime,
                                    HasEndTime = e.HasEndTime,
                                    Group = sGroup
                                });
                            }
                        }
                    }

                    // One Time Dates
                    if (e.RecurringDates.Count() > 0 && (dtStart.Value > e.StartDateTime || e.EndDateTime >= dtEnd.Value))
                    {
                        // An event with explicit recurring dates is dropped if it began before the
                        // window or ends at or after the window end. Its in-window dates remain as
                        // the expanded copies.
                        oneTimeRemovals.Add(e);
                    }

                    ++index;
                }

                // Only apply expanded recurrences if there is some
                if (expandedRecurrences.Count() > 0)
                {
                    lEvents.AddRange(expandedRecurrences);
                }

                // Removals and the AddRange above run after the loop because changing lEvents
                // while enumerating it would throw InvalidOperationException.
                foreach (Event e in oneTimeRemovals)
                {
                    lEvents.Remove(e);
                }
            }

            return lEvents;
        }

        public Event GetCampgroundEvent(int iCampgroundID, string sEventID)
        {
            Event lEvent = new Event();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lEvent = EventFactory.Construct(xmlCampground.Root, sEventID);
            }

            return lEvent;
        }

        public List<Event> GetCampgroundEvents(int iCampgroundID)
        {
            return GetCampgroundEvents(iCampgroundID, null);
        }

        public List<Event> GetCampgroundEvents(int iCampgroundID, Event.CategoryTypes? category)
        {
            List<Event> lEvents = new List<Event>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lEvents = EventFactory.Construct(xmlCampground.Root);
            }

            if (category.HasValue)
            {
                lEvents = lEvents.Where(e => e.Category == category.Value).ToList();
            }

            if (lEvents.Count() > 0)
            {
                // events cannot be created without a start and end date time, return events that do not
                // have dates associated with them
                lEvents = lEvents.Where(e => e.StartDateTime != null && e.EndDateTime != null).ToList();
            }

            if (lEvents.Count() > 0)
            {
                // Every event with a Recurring value gets its end moved to the date of
                // RecurringDateEnd, keeping its own end time. The date filter below then treats it
                // as running until its last occurrence. RecurringDateEnd must have a value here.
                lEvents.Where(e => e.Recurring != null).ToList().ForEach(e =>
                {
                    // This is done so that we are able to order correctly.
                    // Ordering of End Date/Time of recurring dates; start date is maintained for startdate/time
                    e.EndDateTime = e.RecurringDateEnd.Value.Add(e.EndDateTime.Value.TimeOfDay);
                });
            }

            // && binds tighter than ||. An event is kept when it is under way today (end on or
            // after today and start on or before today) or when it starts today or later. Dates
            // come from the local clock, and results are ordered by start.
            lEvents = lEvents.Where(e => e.EndDateTime.Value.Date >= DateTime.Now.Date &&
                                         e.StartDateTime.Value.Date <= DateTime.Now.Date ||
                                         e.StartDateTime.Value.Date >= DateTime.Now.Date)
                             .OrderBy(e => e.StartDateTime)
                             .ToList();

            return lEvents;
        }

        public List<News> GetCampgroundNews(int iCampgroundID)
        {
            List<News> lNews = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lNews = NewsFactory.Construct(xmlCampground.Root);
            }

            return lNews;
        }

        public Group GetCampgroundGroup(int iCampgroundID)
        {
            Group lGroup = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lGroup = GroupFactory.Construct(xmlCampground.Root);
            }

            return lGroup;
        }

        public ExtendedStay GetCampgroundExtendedStay(int iCampgroundID)
        {
            ExtendedStay lExtendedStay = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lExtendedStay = ExtendedStayFactory.Construct(xmlCampground.Root);
            }

            return lExtendedStay;
        }

        public List<GeneralInformationItem> GetCampgroundGeneralInformationItems(int iCampgroundID)
        {
            List<GeneralInformationItem> lGeneralInformation = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lGeneralInformation = GeneralInformationItemFactory.Construct(xmlCampground.Root);
            }

            return lGeneralInformation;
        }

        public List<IntroSummary> GetCampgroundIntroSummary(int iCampgroundID)
        {
            List<IntroSummary> lIntroSummaries = null;

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lIntroSummaries = IntroSummaryFactory.Construct(xmlCampground.Root);
            }

            return lIntroSummaries;
        }

        public IntroSummary GetCampgroundIntroSummary(int iCampgroundID, IntroSummary.SummaryTypes stSummaryType)
        {
            List<IntroSummary> lIntroSummaries = GetCampgroundIntroSummary(iCampgroundID);
            // Returns null when there is no list or no summary of that type; otherwise it returns
            // the first match.
            return lIntroSummaries == null ? null : lIntroSummaries.Find(x => x.SummaryType == stSummaryType);
        }

        /// <summary>
        /// Photo album, photo, cover photo and video lookups always return a list, empty when the
        /// file is missing or the factory gives null. The other per-campground lookups return null
        /// in that case.
        /// </summary>
        public List<PhotoAlbum> GetCampgroundPhotoAlbums(int iCampgroundID)
        {
            List<PhotoAlbum> lPhotoAlbums = new List<PhotoAlbum>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lPhotoAlbums = PhotoAlbumFactory.Construct(xmlCampground.Root);

                // Only send photo albums that have photos
                if (lPhotoAlbums != null)
                {
                    // Albums with no images are dropped.
                    lPhotoAlbums = lPhotoAlbums.FindAll(a => a.ImageCount > 0);
                }
            }

            if (lPhotoAlbums == null)
                lPhotoAlbums = new List<PhotoAlbum>();

            return lPhotoAlbums;
        }

        public List<Photo> GetCampgroundPhotosByPhotoAlbum(int iCampgroundID, string sPhotoAlbumID)
        {
            List<Photo> lPhotos = new List<Photo>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                // create a new campground that will be populated and returned.
                lPhotos = PhotoAlbumFactory.GetPhotosByPhotoAlbum(xmlCampground.Root, sPhotoAlbumID);
            }

            if (lPhotos == null)
                lPhotos = new List<Photo>();

            return lPhotos;
        }

        public List<Photo> GetCampgroundPhotos(int iCampgroundID)
        {
            List<Photo> lPhotos = new List<Photo>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                lPhotos = PhotoFactory.Construct(xmlCampground.Root);
            }

            if (lPhotos == null)
                lPhotos = new List<Photo>();

            return lPhotos;
        }

        public List<CoverPhoto> GetCampgroundCoverPhotos(int iCampgroundID)
        {
            List<CoverPhoto> lCoverPhotos = new List<CoverPhoto>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                lCoverPhotos = CoverPhotoFactory.Construct(xmlCampground.Root);
            }

            if (lCoverPhotos == null)
                lCoverPhotos = new List<CoverPhoto>();

            return lCoverPhotos;
        }

        public List<Video> GetCampgroundVideos(int iCampgroundID)
        {
            List<Video> lVideos = new List<Video>();

            // build the file name to be a string of numbers 5 digits long (5 zeros padded on the left).
            String sCampgroundID = iCampgroundID.ToString("D5");

            // load the xml content for the requested campground.
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                lVideos = VideoFactory.Construct(xmlCampground.Root);
            }

            if (lVideos == null)
                lVideos = new List<Video>();

            return lVideos;
        }
        /// <summary>
        /// Returns null when the campground file is missing.
        /// </summary>
        public Photo GetCampgroundPhoto(int iCampgroundID, string sPhotoUrl)
        {
            Photo pPhoto = null;
            String sCampgroundID = iCampgroundID.ToString("D5");
            XDocument xmlCampground = this.GetCampgroundXmlFile(sCampgroundID);

            if (xmlCampground != null)
            {
                pPhoto = PhotoFactory.Construct(xmlCampground.Root, sPhotoUrl);
            }

            return pPhoto;
        }

        public static bool LocatorMapExists(string sLocatorMap)
        {
            bool exists = false;
            // File.Exists does not expand "~" and treats it as a literal character, so the path
            // resolves against the process's current directory. It returns false rather than
            // throwing on a null or invalid path.
            if (File.Exists("~" + sLocatorMap))
            {
                exists = true;
            }
            return exists;
        }

        /// <summary>
        /// Get the mobile URL that is referenced.
        /// </summary>
        /// <param name="uUrlReferrer">
        /// The URL that is referencing the mobile URL
        /// </param>
        /// <returns>
        /// The mobile URL, if one is found.
        /// </returns>
        public static String GetMobileUrl(Uri uUrlReferrer)
        {
            return null;
        }

        /// <summary>
        /// Get the WebSite URL that is referenced
        /// </summary>
        /// <param name="uMobileUrl">
        /// The Mobile URL which will convert to a website URL.
        /// </param>
        /// <returns>
        /// The website URL.
        /// </returns>
        public static String GetWebSiteUrl(Uri uMobileUrl)
        {
            return "";
        }

        /// <summary>
        /// Returns the date unchanged when it already falls on dowWeek. Otherwise it returns the
        /// next such day at the same time, at most six days later; Saturday to Monday is two steps.
        /// </summary>
        private DateTime FindDayOfWeek(DateTime dtDate, DayOfWeek dowWeek)
        {
            while (dtDate.DayOfWeek != dowWeek)
                dtDate = dtDate.AddDays(1);

            return dtDate;
        }
    }
}
