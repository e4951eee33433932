/*
 * Maps a service coupon onto the app Coupon model and builds each of its locations through
 * LocationFactory. When asked to, it measures the Haversine distance in miles from a given
 * position to each location. Locations are then ordered nearest first.
 */
using Renvedor.Mobile.Helpers;
using Renvedor.ObveTiaServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renvedor.Mobile.Models.Factories
{
    public class CouponFactory
    {
        public CouponFactory()
        {
        }

        public static Coupon Construct(ObveTiaServices.Coupon sasCoupon, bool bGetDistance, double? dLatitude, double? dLongitude)
        {
            Haversine haversine = new Haversine();
            Helpers.Position p1 = new Helpers.Position();

            // With bGetDistance true, both coordinates must have values, or .Value throws
            // InvalidOperationException. With it false, p1 is left unset and never read.
            if (bGetDistance)
            {
                p1.Latitude = dLatitude.Value;
                p1.Longitude = dLongitude.Value;
            }
            Coupon coupon = new Coupon();
            coupon.CouponID = sasCoupon.CouponID;
            coupon.BrandID = sasCoupon.BrandID;
            coupon.CategoryID = sasCoupon.CategoryID;
            coupon.Disclaimer = sasCoupon.Disclaimer;
            coupon.MaxValue = sasCoupon.MaxValue;
            coupon.MerchantID = sasCoupon.MerchantID;
            coupon.MerchantDescription = sasCoupon.MerchantDescription;
            coupon.MerchantLogoUrl = sasCoupon.MerchantLogoUrl;
            coupon.MerchantName = sasCoupon.MerchantName;
            coupon.MerchantURL = sasCoupon.MerchantUrl;
            coupon.NumberOfCoupons = sasCoupon.NumberOfCoupons;
            coupon.NumberOfRedemptions = sasCoupon.NumberOfRedemtions;
            coupon.OfferText = sasCoupon.OfferText;
            coupon.OfferType = sasCoupon.OfferType;
            coupon.OfferValue = sasCoupon.OfferValue;
            coupon.PLUCode = sasCoupon.PLUCode;
            coupon.Restrictions = sasCoupon.Restrictions;
            coupon.ShortDescription = sasCoupon.ShortDescription;
            coupon.ValidFrom = sasCoupon.ValidFrom;
            coupon.ValidTo = sasCoupon.ValidTo;
            coupon.Year = sasCoupon.Year;

            coupon.CouponLocations = new List<Location>();
            foreach(var loc in sasCoupon.Locations)
            {
                Location location = LocationFactory.Construct(loc);

                //Call the haversine distance formula to calculate the distance in miles from 
                //your current location to the coupon location...
                if (((location.Latitude != 0) && (location.Longitude != 0)) && bGetDistance)
                {
                    Helpers.Position p2 = new Helpers.Position(location.Latitude, location.Longitude);
                    var distance = haversine.Distance(p1, p2, DistanceType.Miles);

                    // Short distances keep one decimal and longer ones are whole miles: 3.46
                    // becomes 3.5, while 12.4 becomes 12.
                    location.Distance = distance <= 5 ? Math.Round(distance, 1) : Math.Round(distance);
                }
                    


                coupon.CouponLocations.Add(location);
            }

            //Sort the coupon locations by distance...
            coupon.CouponLocations = coupon.CouponLocations.OrderBy(x => x.Distance).ToList();

            return coupon;
        }
    }
}
