/*
 * Creates recent-search records and the list item view models that display them, and converts
 * between the two. A record stores its search in SearchText as JSON-serialized RecentSearchData,
 * built from a campground result, a location lookup or an existing list item, and stamped with the
 * local time as DateViewed. Reading a record back deserializes that JSON, or treats the text as a
 * bare location query when it is not wrapped in braces. Campground lists are also turned into
 * de-duplicated list items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class RecentSearchFactory
    {
        public RecentSearch Construct(FindARenvedorResultItem findARenvedorResultItem)
        {
            return new RecentSearch
            {
                DateViewed = DateTime.Now,
                SearchText = SerializeRecentSearchData(findARenvedorResultItem)
            };
        }

        /// <summary>
        /// In the stored data, SearchText is the text the caller passes in, while Location comes
        /// from the lookup result, so the two can differ.
        /// </summary>
        public RecentSearch Construct(string searchText, SearchLocation searchLocation)
        {
            return new RecentSearch
            {
                DateViewed = DateTime.Now,
                SearchText = SerializeRecentSearchData(searchText, searchLocation)
            };
        }

        public RecentSearch Construct(FindARenvedorListItemViewModel recentSearchViewModel)
        {
            // Unlike the other constructors, this one keeps the view model's ID, so the record
            // retains the identity of the search it came from. SearchData is serialized as it
            // stands.
            return new RecentSearch
            {
                DateViewed = DateTime.Now,
                ID = recentSearchViewModel.ID,
                SearchText = JsonConvert.SerializeObject(recentSearchViewModel.SearchData)
            };
        }

        public RecentSearch Construct(string searchText, FindARenvedorListItemViewModel findARenvedorListItemViewModel)
        {
            // This writes into the caller's view model, so the new SearchText stays on that object
            // after the record is built.
            findARenvedorListItemViewModel.SearchData.SearchText = searchText;
            return Construct(findARenvedorListItemViewModel);
        }

        public RecentSearch Construct(CampgroundListItemViewModel campgroundListItemViewModel)
        {
            // A campground pick is stored with its name as both the search text and the location,
            // its ID as a string, and its coordinates as given.
            var recentSearchData = new RecentSearchData
            {
                SearchText = campgroundListItemViewModel.Name,
                SearchType = "Campground",
                Location = campgroundListItemViewModel.Name,
                CampgroundID = Convert.ToString(campgroundListItemViewModel.CampgroundID),
                Latitude = campgroundListItemViewModel.Latitude,
                Longitude = campgroundListItemViewModel.Longitude
            };

            return new RecentSearch
            {
                SearchText = JsonConvert.SerializeObject(recentSearchData),
                DateViewed = DateTime.Now
            };
        }

        /// <summary>
        /// Wraps plain text as a location search with no campground and a nearby count of zero.
        /// </summary>
        public RecentSearchData ConstructRecentSearchData(string storedSearch)
        {
            return new RecentSearchData
            {
                SearchType = "Location",
                SearchText = storedSearch,
                CampgroundID = null,
                NearbyLocations = 0
            };
        }

        private RecentSearchData ConstructRecentSearchData(FindARenvedorResultItem findARenvedorResultItem)
        {
            return new RecentSearchData
            {
                NearbyLocations = 0,
                Location = findARenvedorResultItem.Name,
                SearchText = findARenvedorResultItem.Name,
                SearchType = "Campground",
                CampgroundID = Convert.ToString(findARenvedorResultItem.CampgroundID)
            };
        }

        /// <summary>
        /// NearbyLocations is the number of campgrounds the lookup found. The coordinates are
        /// turned into strings with Convert.ToString, which formats them using the current culture.
        /// No ID or DateViewed is set.
        /// </summary>
        public FindARenvedorListItemViewModel ConstructViewModel(SearchLocation searchLocation)
        {
            return new FindARenvedorListItemViewModel
            {
                SearchData = new RecentSearchData
                {
                    Latitude = Convert.ToString(searchLocation.Latitude),
                    Longitude = Convert.ToString(searchLocation.Longitude),
                    Location = searchLocation.Location,
                    SearchType = "Location",
                    SearchText = searchLocation.Location,
                    NearbyLocations = searchLocation.Campgrounds.Count
                }
            };
        }

        public FindARenvedorListItemViewModel ConstructViewModel(FindARenvedorResultItem findARenvedorResultItem)
        {
            return new FindARenvedorListItemViewModel
            {
                SearchData = ConstructRecentSearchData(findARenvedorResultItem)
            };
        }

        public FindARenvedorListItemViewModel ConstructViewModel(RecentSearch recentSearch)
        {
            // Text wrapped in braces is read as RecentSearchData JSON. Anything else, such as
            // "Denver", becomes a Location search whose SearchText is "Denver". Malformed JSON
            // inside braces makes DeserializeObject throw.
            if (recentSearch.SearchText.StartsWith("{") && recentSearch.SearchText.EndsWith("}"))
            {
                return new FindARenvedorListItemViewModel
                {
                    DateViewed = recentSearch.DateViewed,
                    ID = recentSearch.ID,
                    SearchData = JsonConvert.DeserializeObject<RecentSearchData>(recentSearch.SearchText)
                };
            }
            else
            {
                return new FindARenvedorListItemViewModel
                {
                    DateViewed = recentSearch.DateViewed,
                    ID = recentSearch.ID,
                    SearchData = ConstructRecentSearchData(recentSearch.SearchText)
                };
            }
        }

        public List<FindARenvedorListItemViewModel> ConstructFindARenvedorListViewModels(List<Campground> campgrounds)
        {
            // Items are keyed by campground ID so that duplicates collapse: IDs 5, 7, 5 give two
            // items, and TryAdd keeps the first entry for 5.
            var recentSearchList = new Dictionary<int, FindARenvedorListItemViewModel>();

            // A null list gives an empty list rather than null.
            if (campgrounds != null)
            {
                foreach (var campground in campgrounds)
                {
                    var findARenvedorResultItem = new FindARenvedorResultItem
                    {
                        CampgroundID = campground.CampgroundID,
                        Name = campground.Name,
                        IsFilterMatch = campground.IsFilterMatch ?? false
                    };

                    recentSearchList.TryAdd(campground.CampgroundID, ConstructViewModel(findARenvedorResultItem));
                }
            }

            return recentSearchList.Values.ToList();
        }

        private string SerializeRecentSearchData(FindARenvedorResultItem findARenvedorResultItem)
        {
            return JsonConvert.SerializeObject(ConstructRecentSearchData(findARenvedorResultItem));
        }

        private string SerializeRecentSearchData(string searchText, SearchLocation searchLocation)
        {
            // This has the same shape as ConstructViewModel(SearchLocation), except that
            // SearchText is the caller's text instead of the location name.
            return JsonConvert.SerializeObject(new RecentSearchData
            {
                NearbyLocations = searchLocation.Campgrounds.Count,
                SearchText = searchText,
                SearchType = "Location",
                CampgroundID = null,
                Location = searchLocation.Location,
                Latitude = Convert.ToString(searchLocation.Latitude),
                Longitude = Convert.ToString(searchLocation.Longitude)
            });
        }
    }
}
