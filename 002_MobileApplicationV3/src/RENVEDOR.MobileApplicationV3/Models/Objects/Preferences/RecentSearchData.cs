/*
 * Holds one recent search: the typed text, its type, the place or campground picked, coordinates
 * kept as strings, and a nearby-locations count.
 */
namespace Renvedor.MobileApplicationV3.Models.Objects.Preferences
{
    public class RecentSearchData
    {
        public string SearchText { get; set; }
        public string SearchType { get; set; }
        public string Location { get; set; }
        public string CampgroundID { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int NearbyLocations { get; set; }
    }
}
