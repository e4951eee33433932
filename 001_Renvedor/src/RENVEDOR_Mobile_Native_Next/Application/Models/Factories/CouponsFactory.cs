/*
 * Converts a service-layer coupon result into the app's Coupons model, copying the total count and
 * error message and building each coupon through CouponFactory with the same distance flag and
 * coordinates.
 */
using Renvedor.Mobile;
using Renvedor.Mobile.Models;
using Renvedor.ObveTiaServices;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models.Factories
{
    public class CouponsFactory
    {
        public CouponsFactory()
        {
        }

        public static Coupons Construct(ObveTiaServices.Coupons sasCoupons, bool bGetDistance, double? dLatitude, double? dLongitude)
        {
            Coupons cCoupons = new Coupons();
            cCoupons.TotalCount = sasCoupons.TotalCount;
            cCoupons.ErrorMessage = sasCoupons.ErrorMessage;

            List<Coupon> coupons = new List<Coupon>();

            // The output keeps the service list's order, and an empty CouponList gives an empty,
            // non-null list.
            foreach(ObveTiaServices.Coupon c in sasCoupons.CouponList)
            {
                Coupon coupon = new Coupon();
                coupon = CouponFactory.Construct(c, bGetDistance, dLatitude, dLongitude);

                coupons.Add(coupon);
            }

            cCoupons.CouponList = coupons;

            return cCoupons;
        }
    }
}
