/*
 * Converts a service merchant list into the app's Merchants model, copying the total count and
 * error message, building each entry through MerchantFactory, and placing merchants that have a
 * city ahead of those without one.
 */
using System.Collections.Generic;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class MerchantsFactory
	{
		public static Merchants Construct(Renvedor.ObveTiaServices.Merchants sasMerchants)
        {
			Merchants mMerchants = new Merchants();
			mMerchants.TotalCount = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchants), "TotalCount") ? sasMerchants.TotalCount : 0;
			mMerchants.ErrorMessage = ObjectExtension.HasPropertyOrField(typeof(Renvedor.ObveTiaServices.Merchants), "ErrorMessage") ? sasMerchants.ErrorMessage : string.Empty;

			// Two lists make the split stable: for service order A (city), B (no city), C (city)
			// the result is A, C, B.
			List<Merchant> mWithCityList = new List<Merchant>();
			List<Merchant> mWithoutCityList = new List<Merchant>();

			// A null MerchantList throws here; an empty one yields an empty but non-null
			// MerchantList.
			foreach (Renvedor.ObveTiaServices.Merchant sasMerchant in sasMerchants.MerchantList)
			{
				Merchant m = MerchantFactory.Construct(sasMerchant);

				// City is tested after conversion, so a null, empty or missing City all count as
				// no city.
				if (string.IsNullOrEmpty(m.City))
				{
					mWithoutCityList.Add(m);
				}
				else
				{
					mWithCityList.Add(m);
				}
			}

			mMerchants.MerchantList = new List<Merchant>();
			mMerchants.MerchantList.AddRange(mWithCityList);
			mMerchants.MerchantList.AddRange(mWithoutCityList);

			return mMerchants;
		}
	}
}
