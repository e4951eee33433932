/*
 * Models search output. A SearchResult carries a result type, a redirect, a flat campground list
 * and a list of SearchLocation groups, each with its own coordinates and campground list, plus the
 * time the search took.
 */
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
	public class SearchLocation
	{
		public string Location { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public int KeywordCount { get; set; }
        public List<Campground> Campgrounds { get; set; }
        public string[] GoogleGeocodeTypes { get; set; }
    }

	public class SearchResult
	{
		public SearchResultTypes SearchResultType { get; set; }
		public List<SearchLocation> SearchLocationList { get; set; }
        public Redirect Redirect { get; set; }
        public List<Campground> Campgrounds { get; set; }
        public double SearchTime { get; set; }

        /// <summary>
        /// The explicit values keep each member's number fixed if members are reordered.
        /// </summary>
        public enum SearchResultTypes
        {
            Redirect    = 0,
            UnMatchedKeyword    = 1,
            Keyword = 2,
            Campground = 3
        }
        public enum SearchType
        {
            Everything = 0,
            Content = 1,
            ByLocation = 2,
            ByStateProvinceName = 3,
            ByCampgroundName = 4
        }
    }
}
