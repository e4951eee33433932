/*
 * One location match from a search: its name, its coordinates, its keyword count, its list of
 * campgrounds and its Google geocode type strings.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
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
}
