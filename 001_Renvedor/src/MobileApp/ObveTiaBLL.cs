/*
 * Wraps the remote coupon web service for the mobile app and turns its replies into the app's own
 * model objects. The constructor builds a device profile once, and every method later sends that
 * profile's API key with its request. Each method opens its own service client inside a using
 * block, so it is disposed after one request. Apart from the brand lookup, each method starts from
 * an empty model object and returns it unchanged when the service replies with null.
 * Location-aware methods switch distance calculation on or off from the caller's coordinates
 * before handing the reply to a factory.
 */
using Renvedor.ObveTiaServices;
using Renvedor.Mobile.Models.Factories;
using System.Collections.Generic;
using Renvedor.Mobile.Helpers;
using System;

namespace Renvedor.Mobile.Models
{
    public class ObveTiaBLL
    {
        /// <summary>
        /// Set once in the constructor; only its ObveTiaApiKey is read, and every service call
        /// sends it.
        /// </summary>
        private DeviceProfile _dpProfile;

        /// <summary>
        /// The factory is called once here, so every later call on this instance reuses the same
        /// profile and API key.
        /// </summary>
        public ObveTiaBLL(IDeviceProfileFactory dpProfileFactory)
        {
            _dpProfile = dpProfileFactory.Construct();
        }

        /// <summary>
        /// Returns an empty Categories when the service returns null or a reply whose CategoryList
        /// is null, so callers get an object rather than null in those cases.
        /// </summary>
        public Categories GetCategories()
        {
            Categories CategoriesFinal = new Categories();
            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                ObveTiaServices.Categories Categories = svc.GetCategories(_dpProfile.ObveTiaApiKey);
                if (Categories != null)
                {
                    if (Categories.CategoryList != null)
                    {
                        CategoriesFinal = CategoriesFactory.Construct(Categories);
                    }
                }
            }
            return CategoriesFinal;
        }

        /// <summary>
        /// Fetches one coupon for the given VKR number and id, and asks CouponFactory to compute
        /// distance only when usable coordinates were supplied; a null reply yields an empty
        /// Coupon.
        /// </summary>
        public Coupon GetCoupon(string sVKRNumber, int iCouponId, double? dLatitude, double? dLongitude)
        {
            Coupon couponResult = new Coupon();

            bool bCalculateDistance = false;
            // Both coordinates must have a value and both must be non-zero; for example, latitude
            // 0 with longitude 12.5 gives false, and so does a missing longitude.
            if ((dLatitude.HasValue && dLatitude != 0) && (dLongitude.HasValue && dLongitude != 0))
            {
                bCalculateDistance = true;
            }

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {

                Renvedor.ObveTiaServices.Coupon coupon = svc.GetCoupon(_dpProfile.ObveTiaApiKey, sVKRNumber, iCouponId);
                if (coupon != null)
                {
                    couponResult = CouponFactory.Construct(coupon, bCalculateDistance, dLatitude, dLongitude);
                }
            }
            return couponResult;
        }

        /// <summary>
        /// Pages through coupons with the caller's filters; unlike GetCoupon, a coordinate of 0
        /// still counts as present here because only HasValue is checked.
        /// </summary>
        public Coupons GetCoupons(string sVKRNumber, double? dLatitude, double? dLongitude, int? iDistance, string sCategory, string sOfferType, string sSearchTerm, string sSearchLocation, int iStartPage, int iPageSize)
        {
            Coupons couponsFinal = new Coupons();
            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Coupons coupons = new Renvedor.ObveTiaServices.Coupons();
                // If either coordinate is missing, latitude, longitude and distance are all sent
                // as null, so a distance given without coordinates is dropped.
                if (!dLatitude.HasValue || !dLongitude.HasValue)
                {
                    coupons = svc.GetCoupons(_dpProfile.ObveTiaApiKey, sVKRNumber, null, null, null, sCategory, sOfferType, sSearchTerm, sSearchLocation, iStartPage, iPageSize);
                }
                else
                {
                    coupons = svc.GetCoupons(_dpProfile.ObveTiaApiKey, sVKRNumber, dLatitude.Value, dLongitude.Value, iDistance, sCategory, sOfferType, sSearchTerm, sSearchLocation, iStartPage, iPageSize);
                }
                if (coupons != null)
                {
                    // Distance calculation is switched off for coupon lists, even when coordinates
                    // were used for the search.
                    couponsFinal = CouponsFactory.Construct(coupons, false, null, null);
                }
            }
            return couponsFinal;
        }

        /// <summary>
        /// Like GetCoupons, but the distance type is sent as its enum name and the distance is
        /// always sent, even when the coordinates are null.
        /// </summary>
        public Merchants GetMerchants(string sVKRNumber, double? dLatitude, double? dLongitude, int? iDistance, string sCategory, string sOfferType, string sSearchTerm, string sSearchLocation, int iStartPage, int iPageSize, DistanceType dtDistanceType)
        {
            Merchants merchantsFinal = new Merchants();
            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Merchants merchants = new Renvedor.ObveTiaServices.Merchants();
                if (!dLatitude.HasValue || !dLongitude.HasValue )
                {
                    // A null distance becomes 50; for example, iDistance null sends 50, while
                    // iDistance 10 sends 10.
                    merchants = svc.GetMerchants(_dpProfile.ObveTiaApiKey, sVKRNumber, null, null, (iDistance.HasValue ? iDistance.Value : 50), sCategory, sOfferType, sSearchTerm, sSearchLocation, iStartPage, iPageSize, dtDistanceType.ToString());
                }
                else
                {
                    merchants = svc.GetMerchants(_dpProfile.ObveTiaApiKey, sVKRNumber, dLatitude.Value, dLongitude.Value, (iDistance.HasValue ? iDistance.Value : 50), sCategory, sOfferType, sSearchTerm, sSearchLocation, iStartPage, iPageSize, dtDistanceType.ToString());
                }
                
                if (merchants != null)
                {
                    merchantsFinal = MerchantsFactory.Construct(merchants);
                }
            }
            return merchantsFinal;
        }

        /// <summary>
        /// Copies only TokenID and ErrorMessage from the reply; on a null reply both stay at the
        /// defaults of a new RedeemToken.
        /// </summary>
        public RedeemToken GetRedeemToken(String sVKRNumber, string sPassword)
        {
            RedeemToken TokenResult = new RedeemToken();

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.RedeemToken redeemToken = svc.GetRedeemToken(_dpProfile.ObveTiaApiKey, sVKRNumber, sPassword);
                if (redeemToken != null)
                {
                    TokenResult.TokenID = redeemToken.TokenID;
                    TokenResult.ErrorMessage = redeemToken.ErrorMessage;
                }
            }
            return TokenResult;
        }

        /// <summary>
        /// Coordinates are passed through as given, null included, with no zero check.
        /// </summary>
        public Redemption EmailCoupon(string sRedeemToken, int iCouponID, double? dLatitude, double? dLongitude)
        {
            Redemption RedemptionResult = new Redemption();

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Redemption redemption = svc.EmailCoupon(_dpProfile.ObveTiaApiKey, sRedeemToken, iCouponID, dLatitude, dLongitude);
                if (redemption != null)
                {
                    RedemptionResult.Status = redemption.Status;
                    RedemptionResult.ErrorMessage = redemption.ErrorMessage;
                }
            }
            return RedemptionResult;
        }

        /// <summary>
        /// Redeems with a token from GetRedeemToken; the returned Redemption keeps only Status and
        /// ErrorMessage.
        /// </summary>
        public Redemption RedeemCoupon(String sToken, int iCouponId, double? dLatitude, double? dLongitude)
        {
            Redemption RedemptionResult = new Redemption();

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Redemption redemption = svc.RedeemCoupon(_dpProfile.ObveTiaApiKey, sToken, iCouponId, dLatitude, dLongitude);
                if (redemption != null)
                {
                    RedemptionResult.Status = redemption.Status;
                    RedemptionResult.ErrorMessage = redemption.ErrorMessage;
                }
            }
            return RedemptionResult;
        }

        /// <summary>
        /// Redeems with a VKR number and security hash instead of a token; the result is copied the
        /// same way as in RedeemCoupon.
        /// </summary>
        public Redemption RedeemCouponWithVKR(string sVKRNumber, String sSecurityHash, int iCouponId, double? dLatitude, double? dLongitude)
        {
            Redemption RedemptionResult = new Redemption();

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Redemption redemption = svc.RedeemCouponWithVkr(_dpProfile.ObveTiaApiKey, sVKRNumber, sSecurityHash, iCouponId, dLatitude, dLongitude);
                if (redemption != null)
                {
                    RedemptionResult.Status = redemption.Status;
                    RedemptionResult.ErrorMessage = redemption.ErrorMessage;
                }
            }
            return RedemptionResult;
        }

        /// <summary>
        /// Makes one GetLocationsByBrandID call and then one GetCoupon call for each returned
        /// location, so the list follows the order of the locations array. Locations that share a
        /// CouponID produce repeated coupons.
        /// </summary>
        public List<Coupon> GetOffersByBrandID(string sVKRNumber, Int32 iBrandId, Nullable<double> dLatitude, Nullable<double> dLongitude)
        {
            List<Location> locationsResult = new List<Location>();
            List<Coupon> offersByBrandID = new List<Coupon>();

            bool bCalculateDistance = false;
            if ((dLatitude.HasValue && dLatitude != 0) && (dLongitude.HasValue && dLongitude != 0))
            {
                bCalculateDistance = true;
            }

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Location[] locations = svc.GetLocationsByBrandID(_dpProfile.ObveTiaApiKey, iBrandId);
                foreach (Renvedor.ObveTiaServices.Location l in locations)
                {
                    // Get the coupon for this VKR
                    Renvedor.ObveTiaServices.Coupon coupon = new Renvedor.ObveTiaServices.Coupon();

                    coupon = svc.GetCoupon(_dpProfile.ObveTiaApiKey, sVKRNumber, l.CouponID);
                  
                    Coupon result = CouponFactory.Construct(coupon, bCalculateDistance, dLatitude, dLongitude);
                    offersByBrandID.Add(result);
                }
            }
            return offersByBrandID;
        }

        /// <summary>
        /// The service gets the coordinates exactly as given, while CouponsFactory calculates
        /// distance only under the non-zero rule used in GetCoupon.
        /// </summary>
        public Coupons GetAssociatedCoupons(string sVKRNumber, int iCouponId, double? dLatitude, double? dLongitude, int? iDistance, string sCategory, string sOfferType, string sSearchTerm, string sSearchLocation, DistanceType dtDistanceType)
        {
            Coupons couponsFinal = new Coupons();

            bool bCalculateDistance = false;
            if ((dLatitude.HasValue && dLatitude != 0) && (dLongitude.HasValue && dLongitude != 0))
            {
                bCalculateDistance = true;
            }

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                Renvedor.ObveTiaServices.Coupons coupons = svc.GetAssociatedCoupons(_dpProfile.ObveTiaApiKey, sVKRNumber, iCouponId, dLatitude, dLongitude, iDistance, sCategory, sOfferType, sSearchTerm, sSearchLocation, dtDistanceType.ToString());
                if (coupons != null)
                {
                    couponsFinal = CouponsFactory.Construct(coupons, bCalculateDistance, dLatitude, dLongitude);
                }
            }
            return couponsFinal;
        }

        /// <summary>
        /// Sends the account strings as an array in one request and maps the reply through
        /// VkrAccountValidationsFactory; a null reply yields an empty VkrAccountValidations.
        /// </summary>
        public VkrAccountValidations ValidateVkrAccounts(List<string> lAccounts)
        {
            VkrAccountValidations vavValidations = new VkrAccountValidations();

            using (ObveTiaServices.ObveTiaServices svc = new ObveTiaServices.ObveTiaServices())
            {
                try
                {
                    Renvedor.ObveTiaServices.VkrAccountValidations validations = svc.ValidateVkrAccounts(_dpProfile.ObveTiaApiKey, lAccounts.ToArray());
                    if (validations != null)
                    {
                        vavValidations = VkrAccountValidationsFactory.Construct(validations);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the call or the mapping is written to the console and
                    // swallowed, and the method returns the empty object created at the start.
                    Console.WriteLine(ex.Message);
                }
            }
            return vavValidations;
        }

        /// <summary>
        /// Keeps the caller's accounts whose CardNumber matches an AccountNumber in the validation
        /// result, in the order of the validation entries, and makes no service call.
        /// </summary>
        public List<VkrAccount> GetValidVkrAccounts(VkrAccountValidations vavValidations, List<VkrAccount> lAccounts)
        {
            List<VkrAccount> lValidVkrAccounts = new List<VkrAccount>();
            foreach (var validAccount in vavValidations.Accounts)
            {
                foreach (var account in lAccounts)
                {
                    // The comparison ignores case: a validation entry "AB12" matches a card number
                    // "ab12". A card that matches two entries is added twice.
                    if (validAccount.AccountNumber.ToLower() == account.CardNumber.ToLower())
                        lValidVkrAccounts.Add(account);
                }
            }
            return lValidVkrAccounts;
        }
    }
}
