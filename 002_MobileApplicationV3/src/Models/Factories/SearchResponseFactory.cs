/*
 * Parses an XML search reply into a SearchResponse. Construct reads the root
 * SearchResponse/SearchResult, ConstructSearchResults walks each SearchLocation and its Campground
 * elements, and SetSearchResultType maps the trimmed type text to the enum. The SearchResponse,
 * SearchResult, SearchLocationList, SearchResultType and per-location Campgrounds elements are
 * required; the null-forgiving accesses throw NullReferenceException when one is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Models.Rest;
using Renvedor.MobileApplicationV3.Models.Factories.Campgrounds;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class SearchResponseFactory
    {
        public static SearchResponse Construct(XDocument xElement)
        {
            var searchResponse = new SearchResponse();
            searchResponse.SearchResult = ConstructSearchResults(xElement.Element("SearchResponse")!.Element("SearchResult")!);
            return searchResponse;
        }

        private static SearchResult ConstructSearchResults(XElement xSearchResultElement)
        {
            var searchResult = new SearchResult();
            var locationList = new List<SearchLocation>();
            // With no locations both lists end up empty, but the result type is still read.
            if (xSearchResultElement.Element("SearchLocationList")!.Elements("SearchLocation").Any())
            {
                foreach (var xSearchLocation in xSearchResultElement.Element("SearchLocationList")!.Elements("SearchLocation"))
                {
                    var searchLocation = new SearchLocation();
                    searchLocation.Location = Convert.ToString(xSearchLocation.Element("Location")?.Value);
                    // The invariant culture keeps the period as the decimal separator whatever the
                    // device locale is; a missing element yields null, which Convert turns into 0.
                    searchLocation.Latitude = Convert.ToDouble(xSearchLocation.Element("Latitude")?.Value, CultureInfo.InvariantCulture);
                    searchLocation.Longitude = Convert.ToDouble(xSearchLocation.Element("Longitude")?.Value, CultureInfo.InvariantCulture);
                    searchLocation.KeywordCount = Convert.ToInt32(xSearchLocation.Element("KeywordCount")?.Value);
                    var campgroundList = new List<Campground>();

                    foreach (var xCampground in xSearchLocation.Element("Campgrounds")!.Elements("Campground"))
                    {
                        var campground = new Campground();
                        campground = CampgroundLookupFactory.Construct(xCampground);
                        // Amenities arrive as one integer that AmenitiesFactory expands; a missing
                        // element gives 0.
                        var amenitiesInt = Convert.ToInt32(xCampground.Element("Amenities")?.Value);
                        var accormodations = Convert.ToInt32(xCampground.Element("Accomodations")?.Value);
                        // Accomodations text is round-tripped through int, so "007" is stored as
                        // "7" and non-numeric text throws FormatException.
                        campground.Accomodations = Convert.ToString(accormodations);
                        campground.CampgroundAmenities = Campgrounds.AmenitiesFactory.ConstructAmenities(amenitiesInt);
                        campgroundList.Add(campground);
                    }

                    searchLocation.Campgrounds = campgroundList;
                    locationList.Add(searchLocation);
                }
            }

            searchResult.SearchLocationList = locationList;
            // Flattens every location's campgrounds into one list in document order, so a
            // campground listed under two locations appears twice.
            searchResult.Campgrounds = locationList.SelectMany(x => x.Campgrounds).ToList();
            searchResult.SearchResultType = SetSearchResultType(xSearchResultElement.Element("SearchResultType")!.Value.Trim());

            return searchResult;
        }

        /// <summary>
        /// Matches the trimmed text case-insensitively against the enum names; text that matches
        /// none falls back to UnMatchedKeyword.
        /// </summary>
        private static SearchResult.SearchResultTypes SetSearchResultType(string searchType)
        {
            if (searchType.Equals(SearchResult.SearchResultTypes.Keyword.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return SearchResult.SearchResultTypes.Keyword;
            }
            if (searchType.Equals(SearchResult.SearchResultTypes.Campground.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return SearchResult.SearchResultTypes.Campground;
            }
            if (searchType.Equals(SearchResult.SearchResultTypes.Redirect.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return SearchResult.SearchResultTypes.Redirect;
            }
            else if (searchType.Equals(SearchResult.SearchResultTypes.UnMatchedKeyword.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return SearchResult.SearchResultTypes.UnMatchedKeyword;
            }

            return SearchResult.SearchResultTypes.UnMatchedKeyword;
        }
    }
}
