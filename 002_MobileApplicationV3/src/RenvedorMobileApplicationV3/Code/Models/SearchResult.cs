/*
 * Result of a search. SearchResultType tags it as a redirect, an unmatched keyword, a keyword or
 * campgrounds, and it holds location lists, a Redirect, campgrounds and the search time.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    public class SearchResult
    {
        /// <summary>
        /// The values are numbered explicitly, so they stay fixed even if the members are
        /// reordered.
        /// </summary>
        public enum SearchResultTypes
        {
            Redirect = 0,
            UnMatchedKeyword = 1,
            Keyword = 2,
            Campground = 3
        }

        public SearchResultTypes SearchResultType { get; set; }

        public List<SearchLocation> SearchLocationList { get; set; }
        public Redirect Redirect { get; set; }
        public List<Campground> Campgrounds { get; set; }

        public double SearchTime { get; set; }

        public enum SearchType
        {
            Everything,
            Content,
            ByLocation,
            ByStateProvinceName,
            ByCampgroundName
        }
    }
}
