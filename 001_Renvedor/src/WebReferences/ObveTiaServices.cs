/*
 * Proxy methods for offer categories, coupons, merchants, redemption and account checks, each
 * forwarding to the base Invoke as alternating parameter names and values with a typed result.
 * They are followed by the result classes those calls return, which hold only public fields. The
 * category, coupon and merchant lists come wrapped with a TotalCount and an ErrorMessage.
 */
namespace Renvedor.ObveTiaServices
{
	/// <summary>
	/// Proxy of the ObveTia offers web service (ObveTiaServices.asmx).
	/// </summary>
	public partial class ObveTiaServices : Renvedor.WebReferences.WebServiceProxy
	{
		public ObveTiaServices() : base("ObveTiaServices.asmx", "http://obvetia.com/")
		{
		}

		/// <summary>
		/// Only the API key is sent; no account number is passed for categories.
		/// </summary>
		public Categories GetCategories(string sApiKey)
		{
			return Invoke<Categories>("GetCategories", "sApiKey", sApiKey);
		}

		public Coupon GetCoupon(string sApiKey, string sVkrNumber, int iCouponID)
		{
			return Invoke<Coupon>("GetCoupon", "sApiKey", sApiKey, "sVkrNumber", sVkrNumber, "iCouponID", iCouponID);
		}

		/// <summary>
		/// Latitude, longitude and distance accept null; iStartPage and iPageSize page the results.
		/// </summary>
		public Coupons GetCoupons(string sApiKey, string sVkrNumber, double? dLatitude, double? dLongitude, int? iDistance, string sCategory, string sOfferType, string sSearchTerm, string sSearchLocation, int iStartPage, int iPageSize)
		{
			return Invoke<Coupons>("GetCoupons", "sApiKey", sApiKey, "sVkrNumber", sVkrNumber, "dLatitude", dLatitude, "dLongitude", dLongitude, "iDistance", iDistance,
				"sCategory", sCategory, "sOfferType", sOfferType, "sSearchTerm", sSearchTerm, "sSearchLocation", sSearchLocation, "iStartPage", iStartPage, "iPageSize", iPageSize);
		}

		/// <summary>
		/// Unlike GetCoupons, iDistance is not nullable and sDistanceType is added.
		/// </summary>
		public Merchants GetMerchants(string sApiKey, string sVkrNumber, double? dLatitude, double? dLongitude, int iDistance, string sCategory, string sOfferType, string sSearchTerm, string sSearchLocation, int iStartPage, int iPageSize, string sDistanceType)
		{
			return Invoke<Merchants>("GetMerchants", "sApiKey", sApiKey, "sVkrNumber", sVkrNumber, "dLatitude", dLatitude, "dLongitude", dLongitude, "iDistance", iDistance,
				"sCategory", sCategory, "sOfferType", sOfferType, "sSearchTerm", sSearchTerm, "sSearchLocation", sSearchLocation, "iStartPage", iStartPage, "iPageSize", iPageSize, "sDistanceType", sDistanceType);
		}

		/// <summary>
		/// Sends the account number and password and returns a RedeemToken holding TokenID and
		/// ErrorMessage.
		/// </summary>
		public RedeemToken GetRedeemToken(string sApiKey, string sVkrNumber, string sPassword)
		{
			return Invoke<RedeemToken>("GetRedeemToken", "sApiKey", sApiKey, "sVkrNumber", sVkrNumber, "sPassword", sPassword);
		}

		public Redemption EmailCoupon(string sApiKey, string sToken, int iCouponID, double? dLatitude, double? dLongitude)
		{
			return Invoke<Redemption>("EmailCoupon", "sApiKey", sApiKey, "sToken", sToken, "iCouponID", iCouponID, "dLatitude", dLatitude, "dLongitude", dLongitude);
		}

		public Redemption RedeemCoupon(string sApiKey, string sToken, int iCouponID, double? dLatitude, double? dLongitude)
		{
			return Invoke<Redemption>("RedeemCoupon", "sApiKey", sApiKey, "sToken", sToken, "iCouponID", iCouponID, "dLatitude", dLatitude, "dLongitude", dLongitude);
		}

		/// <summary>
		/// Identifies the account by number and sSecurityHash instead of a token; the other
		/// parameters match RedeemCoupon.
		/// </summary>
		public Redemption RedeemCouponWithVkr(string sApiKey, string sVkrNumber, string sSecurityHash, int iCouponID, double? dLatitude, double? dLongitude)
		{
			return Invoke<Redemption>("RedeemCouponWithVkr", "sApiKey", sApiKey, "sVkrNumber", sVkrNumber, "sSecurityHash", sSecurityHash, "iCouponID", iCouponID,
				"dLatitude", dLatitude, "dLongitude", dLongitude);
		}

		/// <summary>
		/// Returns a plain array rather than a wrapper with count and error text.
		/// </summary>
		public Location[] GetLocationsByBrandID(string sApiKey, int iBrandID)
		{
			return Invoke<Location[]>("GetLocationsByBrandID", "sApiKey", sApiKey, "iBrandID", iBrandID);
		}

		/// <summary>
		/// Takes the same filters as GetCoupons plus a coupon id, but has no paging parameters and
		/// adds sDistanceType.
		/// </summary>
		public Coupons GetAssociatedCoupons(string sApiKey, string sVkrNumber, int iCouponID, double? dLatitude, double? dLongitude, int? iDistance, string sCategory, string sOfferType, string sSearchTerm, string sSearchLocation, string sDistanceType)
		{
			return Invoke<Coupons>("GetAssociatedCoupons", "sApiKey", sApiKey, "sVkrNumber", sVkrNumber, "iCouponID", iCouponID, "dLatitude", dLatitude, "dLongitude", dLongitude,
				"iDistance", iDistance, "sCategory", sCategory, "sOfferType", sOfferType, "sSearchTerm", sSearchTerm, "sSearchLocation", sSearchLocation, "sDistanceType", sDistanceType);
		}

		/// <summary>
		/// Sends an array of account strings; the result carries an overall IsValid plus an array
		/// of per-account results.
		/// </summary>
		public VkrAccountValidations ValidateVkrAccounts(string sApiKey, string[] sAccounts)
		{
			return Invoke<VkrAccountValidations>("ValidateVkrAccounts", "sApiKey", sApiKey, "sAccounts", sAccounts);
		}
	}

	public partial class Categories
	{
		public int TotalCount;
		public string ErrorMessage;
		/// <summary>
		/// Each Category nests its own subcategories in subCategories.
		/// </summary>
		public Category[] CategoryList;
	}

	public partial class Category
	{
		public int id;
		public string title;
		public SubCategory[] subCategories;
	}

	public partial class SubCategory
	{
		public int id;
		public string title;
	}

	public partial class Coupons
	{
		/// <summary>
		/// Same wrapper shape as Categories and Merchants: a count, error text and an array.
		/// </summary>
		public int TotalCount;
		public string ErrorMessage;
		public Coupon[] CouponList;
	}

	public partial class Coupon
	{
		public int CouponID;
		public string BrandID;
		public string CategoryID;
		public int MerchantID;
		public string MerchantName;
		public string MerchantDescription;
		public string MerchantLogoUrl;
		public string MerchantUrl;
		public int NumberOfCoupons;
		public int NumberOfRedemtions;
		public string MaxValue;
		public string OfferText;
		public string OfferType;
		public string OfferValue;
		public string PLUCode;
		public string Restrictions;
		public string Disclaimer;
		public string ShortDescription;
		/// <summary>
		/// Validity dates arrive as strings and are not parsed here.
		/// </summary>
		public string ValidFrom;
		public string ValidTo;
		public string Year;
		/// <summary>
		/// Each coupon carries an array of Location, and Location has its own CouponID field.
		/// </summary>
		public Location[] Locations;
	}

	public partial class Location
	{
		public string LocationID;
		public string Address;
		public string AddressPrefix;
		public string AddressSuffix;
		public string City;
		public string Country;
		public double Latitude;
		public double Longitude;
		public string PostalCode;
		public string State;
		public string Telephone;
		/// <summary>
		/// This field sets it apart from the Mobile.Models Location, which has Distance instead.
		/// </summary>
		public int CouponID;
	}

	public partial class Merchants
	{
		public int TotalCount;
		public string ErrorMessage;
		public Merchant[] MerchantList;
	}

	public partial class Merchant
	{
		public string BrandID;
		public string MerchantName;
		public string MerchantDescription;
		public string MerchantLogoUrl;
		public string MerchantUrl;
		public int LocationCount;
		public int CouponCount;
		public int PrintableCount;
		public int MobileCount;
		public int CouponID;
		public string OfferText;
		public string ShortDescription;
		public string Address;
		public string City;
		public string State;
		public string PostalCode;
		public string Country;
		public double Latitude;
		public double Longitude;
		/// <summary>
		/// Distance comes with each merchant result, next to its coordinates.
		/// </summary>
		public double Distance;
	}

	public partial class RedeemToken
	{
		public string TokenID;
		public string ErrorMessage;
	}

	public partial class Redemption
	{
		/// <summary>
		/// Same fields as the Mobile.Models Redemption class, here as public fields.
		/// </summary>
		public bool Status;
		public string ErrorMessage;
		public string MemberID;
		public string Message;
		public string FirstName;
		public string LastName;
	}

	public partial class VkrAccountValidations
	{
		/// <summary>
		/// IsValid covers the whole request; each entry in Accounts has its own IsValid and
		/// ErrorMessage.
		/// </summary>
		public bool IsValid;
		public string ErrorMessage;
		public VkrAccountValidation[] Accounts;
	}

	public partial class VkrAccountValidation
	{
		public string AccountNumber;
		public string ErrorMessage;
		public bool IsValid;
	}
}
