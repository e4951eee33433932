/*
 * Holds a geographic location resolved for an IP address, from continent down to city and postal
 * code, with latitude and longitude; SearchIPAddressResult carries one.
 */
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    public class IPAddressLocation
    {
        public string ContinentCode { get; set; }
        public string ContinentName { get; set; }
        public string CountryName { get; set; }
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

    }
}
