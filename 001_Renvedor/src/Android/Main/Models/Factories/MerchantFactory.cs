/*
 * Converts one merchant record from the ObveTiaServices service type into the app's own Merchant
 * model. Each member is copied only when ObjectExtension.HasPropertyOrField reports a member of
 * that name on the service type; otherwise text members get string.Empty and numeric members get
 * 0. The check is given the type and a name, never the instance, so its result does not depend on
 * the values sasMerchant holds.
 */
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class MerchantFactory
	{
		/// <summary>
		/// Static and stateless, so MerchantsFactory calls it once per list entry and gets a new
		/// Merchant each time; if any check passes while sasMerchant is null, reading that member
		/// throws NullReferenceException.
		/// </summary>
		public static Merchant Construct(Renvedor.ObveTiaServices.Merchant sasMerchant)
        {
			// The name passed to each check must match the service member read on the same line:
			// MerchantURL is filled from MerchantUrl, so its check uses that spelling. Latitude,
			// Longitude and Distance also fall back to 0, so a missing coordinate reads as 0
			// rather than as an absent value.
			return new Merchant()
			{
				BrandID = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "BrandID") ? sasMerchant.BrandID : string.Empty,
				MerchantName = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "MerchantName") ? sasMerchant.MerchantName : string.Empty,
				MerchantDescription = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "MerchantDescription") ? sasMerchant.MerchantDescription : string.Empty,
				MerchantLogoUrl = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "MerchantLogoUrl") ? sasMerchant.MerchantLogoUrl : string.Empty,
				MerchantURL = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "MerchantUrl") ? sasMerchant.MerchantUrl : string.Empty,
				LocationCount = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "LocationCount") ? sasMerchant.LocationCount : 0,
				CouponCount = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "CouponCount") ? sasMerchant.CouponCount : 0,
				PrintableCount = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "PrintableCount") ? sasMerchant.PrintableCount : 0,
				MobileCount = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "MobileCount") ? sasMerchant.MobileCount : 0,
				CouponID = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "CouponID") ? sasMerchant.CouponID : 0,
				OfferText = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "OfferText") ? sasMerchant.OfferText : string.Empty,
				ShortDescription = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "ShortDescription") ? sasMerchant.ShortDescription : string.Empty,
				Address = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "Address") ? sasMerchant.Address : string.Empty,
				City = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "City") ? sasMerchant.City : string.Empty,
				State = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "State") ? sasMerchant.State : string.Empty,
				PostalCode = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "PostalCode") ? sasMerchant.PostalCode : string.Empty,
				Country = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "Country") ? sasMerchant.Country : string.Empty,
				Latitude = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "Latitude") ? sasMerchant.Latitude : 0,
				Longitude = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "Longitude") ? sasMerchant.Longitude : 0,
				Distance = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchant), "Distance") ? sasMerchant.Distance : 0
			};
		}
	}
}
