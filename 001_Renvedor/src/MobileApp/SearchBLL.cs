/*
 * Runs campground searches for the mobile app, optionally narrowed by amenity and accommodation
 * lists that come from a saved filter. Each public Search loads every campground and tries the
 * remote search service when the device profile reports a connection. When that gives null, it
 * searches the loaded list offline instead. The offline path tries state or province matches first
 * and then campground names. Every path that finds matches hands them to
 * CampgroundFilterBLL.FilterSearch, and the elapsed time is stamped on the result in seconds.
 */
using Renvedor.Mobile.Models.Factories;
using Renvedor.SearchServices;
using Renvedor.Mobile.Helpers;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Renvedor.Mobile.Business;

namespace Renvedor.Mobile.Models
{
    public class SearchBLL
    {
        /// <summary>
        /// Supplies HasConnection, ApiKey and DeviceID for choosing and calling the online search.
        /// </summary>
        private DeviceProfile _dpProfile;
        /// <summary>
        /// Passed to every PreferencesBLL, CampgroundsBLL and CampgroundFilterBLL created here.
        /// </summary>
        private ContentProfile _cpProfile;

        public string _sCampgroundsXmlLocation;

        private static Random _rRand;

        public SearchBLL(DeviceProfile dpProfile, ContentProfile cpProfile)
        {
            _dpProfile = dpProfile;
            _cpProfile = cpProfile;
            _sCampgroundsXmlLocation = _cpProfile.CampgroundsXmlLocation;
            _rRand = new Random();
        }

        /// <summary>
        /// Builds both profiles by calling each factory's Construct once.
        /// </summary>
        public SearchBLL(IDeviceProfileFactory dpProfileFactory, IContentProfileFactory cpProfileFactory)
        {
            _dpProfile = dpProfileFactory.Construct();
            _cpProfile = cpProfileFactory.Construct();
            _sCampgroundsXmlLocation = _cpProfile.CampgroundsXmlLocation;
            _rRand = new Random();
        }

        /// <summary>
        /// Resolves the filter ID through PreferencesBLL and delegates to the filter overload,
        /// which also accepts a null filter.
        /// </summary>
        public SearchResult Search(string sKeywords, int iFilterID)
        {
            CampgroundFilter cmpFilter = null;

            PreferencesBLL prefBll = new PreferencesBLL(_cpProfile);
            cmpFilter = prefBll.GetCampgroundFilter(iFilterID);

            if (cmpFilter != null)
            {
                List<Amenity> amFilteredAmenities = cmpFilter.Amenities;
                List<Accomodation> amFilteredAccomodations = cmpFilter.Accomodations;
            }

            return Search(sKeywords, cmpFilter);
        }

        /// <summary>
        /// A null filter leaves both amenity and accommodation lists null when they are handed to
        /// FilterSearch.
        /// </summary>
        public SearchResult Search(string sKeywords, CampgroundFilter cfFilter)
        {
            List<Amenity> lAmenities = null;
            List<Accomodation> lAccomodations = null;
            if (cfFilter != null)
            {
                lAmenities = cfFilter.Amenities;
                lAccomodations = cfFilter.Accomodations;
            }

            SearchResult searchResult = null;

            Stopwatch swPerf = new Stopwatch();
            swPerf.Start();

            // Get all campgrounds        
            CampgroundsBLL cgBLL = new CampgroundsBLL(_cpProfile);
            List<Campground> lAllCampgrounds = cgBLL.GetCampgrounds();

            // The online service is tried only when the device profile reports a connection.
            if (_dpProfile.HasConnection)
            {
                searchResult = SearchOnline(ref lAllCampgrounds, sKeywords, lAmenities, lAccomodations);
            }

            // A null result covers three cases: no connection, a null reply from the service, or
            // an exception swallowed before the result was built.
            if (searchResult == null)
            {
                searchResult = SearchOffline(ref lAllCampgrounds, sKeywords, lAmenities, lAccomodations);
            }

            swPerf.Stop();
            if (searchResult != null)
            {
                // Converts milliseconds to seconds, for example 1250 ms becomes 1.25.
                searchResult.SearchTime = swPerf.ElapsedMilliseconds * 0.001;
            }

            return searchResult;
        }

        /// <summary>
        /// Same online-then-offline flow as the filter overload, with the lists supplied directly.
        /// </summary>
        public SearchResult Search(string sKeywords, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
        {
            SearchResult searchResult = null;

            Stopwatch swPerf = new Stopwatch();
            swPerf.Start();

            // Get all campgrounds        
            CampgroundsBLL cgBLL = new CampgroundsBLL(_cpProfile);
            List<Campground> lAllCampgrounds = cgBLL.GetCampgrounds();

            if (_dpProfile.HasConnection)
            {
                searchResult = SearchOnline(ref lAllCampgrounds, sKeywords, lAmenities, lAccomodations);
            }

            if (searchResult == null)
            {
                searchResult = SearchOffline(ref lAllCampgrounds, sKeywords, lAmenities, lAccomodations);
            }

            swPerf.Stop();
            if (searchResult != null)
            {
                searchResult.SearchTime = swPerf.ElapsedMilliseconds * 0.001;
            }
            
            return searchResult;
        }

        /// <summary>
        /// Sends only the keywords, API key and device ID to the service. Amenity and accommodation
        /// narrowing happens locally through FilterSearch.
        /// </summary>
        private SearchResult SearchOnline(ref List<Campground> lAllCampgrounds, string sKeywords, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
        {
            SearchResult searchResult = null;
            CampgroundFilterBLL cfBLL = new CampgroundFilterBLL(_cpProfile);

            try
            {
                using (SearchServices.SearchServices svc = new SearchServices.SearchServices())
                {
                    // The timeout comes from AppSettings and bounds how long a slow service can
                    // block the search.
                    svc.Timeout = AppSettings.WebServiceContentTimeout;
                    SearchServices.SearchResult results = svc.Search(_dpProfile.ApiKey, _dpProfile.DeviceID, sKeywords, null, null);
                    if (results != null)
                    {
                        // The factory maps the service results onto the locally loaded campground
                        // list.
                        searchResult = SearchResultFactory.Construct(ref lAllCampgrounds, results);
                    }

                    cfBLL.FilterSearch(searchResult, lAmenities, lAccomodations);
                }
            }
            catch (Exception ex) { }
            // Any exception is swallowed here. If it is thrown before the result is built, null
            // comes back and the caller falls back to offline search.
            return searchResult;
        }

        /// <summary>
        /// State or province matching runs first. Name matching replaces its result only under the
        /// conditions checked below.
        /// </summary>
        private SearchResult SearchOffline(ref List<Campground> lAllCampgrounds, string sKeywords, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
        {
            SearchResult searchResult = new SearchResult();
            searchResult.SearchResultType = SearchResult.SearchResultTypes.Keyword;

            searchResult = SearchStateProvinces(ref lAllCampgrounds, sKeywords, lAmenities, lAccomodations);

            // A keyword containing the literal "renvedor", in any case, forces the name search
            // even when the state search found campgrounds.
            if (searchResult == null || searchResult.Campgrounds == null || searchResult.Campgrounds.Count == 0 || (sKeywords.ToLower().Contains("renvedor")))
            {
                searchResult = SearchCampgroundName(ref lAllCampgrounds, sKeywords, lAmenities, lAccomodations);
            }

            return searchResult;
        }

        /// <summary>
        /// With no matches, the result keeps the Keyword type, its Campgrounds are never assigned,
        /// and FilterSearch is skipped.
        /// </summary>
        private SearchResult SearchCampgroundName(ref List<Campground> lAllCampgrounds, string sKeywords, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
        {
            CampgroundFilterBLL cfBLL = new CampgroundFilterBLL(_cpProfile);
            SearchResult searchResult = new SearchResult();
            searchResult.SearchResultType = SearchResult.SearchResultTypes.Keyword;

            try
            {

                List<Campground> lMatches = new List<Campground>();

                // Both sides are lowercased before ContainsAny, so the match ignores case.
                lMatches = lAllCampgrounds.FindAll(c => CampgroundFactory.ContainsAny(c.Name.ToLower(), sKeywords.ToLower()));

                if (lMatches != null)
                {
                    if (lMatches.Count > 0)
                    {
                        searchResult.SearchResultType = SearchResult.SearchResultTypes.Campground;
                        searchResult.Campgrounds = lMatches;

                        cfBLL.FilterSearch(searchResult, lAmenities, lAccomodations);
                    }

                }
            }
            catch (Exception ex) { }
            // Exceptions are swallowed, so the result carries whatever was set before the failure.
            return searchResult;
        }

        /// <summary>
        /// Sets the Campground type and runs FilterSearch only when at least one campground
        /// matches.
        /// </summary>
        private SearchResult SearchStateProvinces(ref List<Campground> lAllCampgrounds, string sKeywords, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
        {
            CampgroundFilterBLL cfBLL = new CampgroundFilterBLL(_cpProfile);
            SearchResult searchResult = new SearchResult();
            searchResult.SearchResultType = SearchResult.SearchResultTypes.Keyword;

            try
            {                
                List<Campground> lMatches = new List<Campground>();

                // A two-letter keyword is matched only against the code, so "on" finds code "ON"
                // but not names containing "on". Longer keywords also match any state or province
                // name that contains them.
                if (sKeywords.Length == 2)
                {
                    lMatches = lAllCampgrounds.FindAll(c => (c.StateProvinceCode.ToLower() == sKeywords.ToLower()));
                }
                else
                {
                    lMatches = lAllCampgrounds.FindAll(c => (c.StateProvinceCode.ToLower() == sKeywords.ToLower() || c.StateProvince.ToLower().Contains(sKeywords.ToLower())));
                }

                if (lMatches != null)
                {
                    if (lMatches.Count > 0)
                    {
                        searchResult.SearchResultType = SearchResult.SearchResultTypes.Campground;
                        searchResult.Campgrounds = lMatches;

                        cfBLL.FilterSearch(searchResult, lAmenities, lAccomodations);
                    }

                }
            }
            catch (Exception ex) { }
            // Always returns a non-null result. An exception is swallowed and leaves the
            // Keyword-type result as it was.
            return searchResult;
        }
    }
}
