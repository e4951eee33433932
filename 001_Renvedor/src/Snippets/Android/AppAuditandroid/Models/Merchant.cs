/*
 * Models a merchant with brand and description, counts of locations and coupon kinds, a featured
 * coupon's text, a street address and coordinates, and a distance value. Merchants wraps a result
 * list with a total count and an error message.
 */
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    public class Merchant
    {
        public string BrandID { get; set; }
        public string MerchantName { get; set; }
        public string MerchantDescription { get; set; }
        public string MerchantLogoUrl { get; set; }
        public string MerchantURL { get; set; }
        public int LocationCount { get; set; }
        public int CouponCount { get; set; }
        public int PrintableCount { get; set; }
        public int MobileCount { get; set; }
        public int CouponID { get; set; }
        public string OfferText { get; set; }
        public string ShortDescription { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Distance { get; set; }
    }
    public class Merchants
    {
        /// <summary>
        /// Set separately from MerchantList, so it need not equal the list's Count.
        /// </summary>
        public int TotalCount { get; set; }

        public string ErrorMessage { get; set; }

        public List<Merchant> MerchantList { get; set; }
    }
}
