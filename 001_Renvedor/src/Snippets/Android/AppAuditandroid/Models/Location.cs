/*
 * Plain data record of an address with coordinates and a Distance value, with no logic. Its fields
 * match the service proxy's Location class, except that it carries Distance instead of CouponID.
 */
namespace Renvedor.Mobile.Models
{
    public class Location
    {
        public string LocationID { get; set; }
        public string Address { get; set; }
        public string AddressPrefix { get; set; }
        public string AddressSuffix { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Telephone { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Distance { get; set; }
    }
}
