/*
 * Models a merchant coupon offer: merchant details, counts, offer text, restrictions, a PLU code,
 * validity information and the locations where it applies. Coupons wraps one page of results with
 * a total count and an error message.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    public class Coupon
    {
        public int CouponID { get; set;}
        public int MerchantID { get; set; }
        public string BrandID { get; set; }
        public string MerchantName { get; set; }
        public string MerchantDescription { get; set; }
        public String MerchantURL { get; set; }
        public string MerchantLogoUrl { get; set; }
        public string CategoryID { get; set; }
        public int NumberOfCoupons { get; set; }
        public int NumberOfRedemptions { get; set; }
        public string MaxValue { get; set; }
        public string OfferText { get; set; }
        public string Restrictions { get; set; }
        public string Disclaimer { get; set; }
        public string PLUCode { get; set; }
        /// <summary>
        /// The year and the validity bounds are kept as raw strings and are not parsed here.
        /// </summary>
        public string Year { get; set; }
        public string ValidFrom { get; set; }
        public string ValidTo { get; set; }
        public string ShortDescription { get; set; }
        public string OfferValue { get; set; }
        public string OfferType { get; set; }

        public List<Location> CouponLocations { get; set; }
    }
    public class Coupons
    {
        /// <summary>
        /// Set independently of CouponList, so it can differ from the number of coupons in the
        /// list.
        /// </summary>
        public int TotalCount { get; set; }

        public string ErrorMessage { get; set; }

        public List<Coupon> CouponList { get; set; }
    }
}
