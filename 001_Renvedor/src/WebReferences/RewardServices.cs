/*
 * Data contracts and a client for one reward-membership login operation. Calls go through the
 * shared WebServiceProxy base, which posts the arguments as form fields and deserializes the XML
 * reply into VkrMemberResult and its nested VkrMember, PrimaryInformation and ReservationDetail
 * objects. A reply is read only when the HTTP status is a success; otherwise the base throws
 * before any object is built.
 */
using System;

namespace Renvedor.RewardServices
{
	/// <summary>
	/// Proxy of the Value Kard Rewards member web service (RewardServices.asmx).
	/// </summary>
	public partial class RewardServices : Renvedor.WebReferences.WebServiceProxy
	{
		/// <summary>
		/// The second argument becomes the XmlSerializer default namespace, so it has to match the
		/// namespace of the service's XML reply or the elements will not bind to these fields.
		/// </summary>
		public RewardServices() : base("RewardServices.asmx", "http://m.campground-club.example/vkrmember/")
		{
		}

		public VkrMemberResult VkrMemberLogin(string sApiKey, string sMobileID, string sAccountNumber, string sPassword)
		{
			// Each name/value pair becomes one form field posted to the service path plus
			// "/VkrMemberLogin", so the parameter names here must match the service operation
			// exactly.
			return Invoke<VkrMemberResult>("VkrMemberLogin", "sApiKey", sApiKey, "sMobileID", sMobileID, "sAccountNumber", sAccountNumber, "sPassword", sPassword);
		}
	}

	public partial class VkrMemberResult
	{
		public string ErrorMessage;
		public VkrMember VkrMember;
	}

	public partial class VkrMember
	{
		public string CardNumber;
		public string Expiration;
		public DateTime ExpirationDate;
		public bool IsExpired;
		public string MembershipLevel;
		public string MostRecentStayArrivalDate;
		public double PointsAvailable;
		public double PointsEarned;
		public double PointsExpired;
		public double PointsLocked;
		public double PointsUsed;
		public Source Source;
		public PrimaryInformation PrimaryInformation;
		/// <summary>
		/// Reservations are split into two arrays, each deserialized from its own element, so
		/// either one can be null when its element is absent.
		/// </summary>
		public ReservationDetail[] RecentReservations;
		public ReservationDetail[] UpcomingReservations;
	}

	public enum Source
	{
		Kampsight,
		SmartButton
	}

	public partial class PrimaryInformation
	{
		public string PrefixString;
		public string FirstName;
		public string MiddleName;
		public string LastName;
		public string Suffix;
		public string AddressType;
		public string AddressLine1;
		public string AddressLine2;
		public string AddressLine3;
		public string City;
		public string StateProvince;
		public string StateProvinceCode;
		public string PostalCode;
		public string Country;
		public string CountryCode;
		public string EmailType;
		public string EmailAddress;
		public string PhoneNumberType;
		public string PhoneNumber;
	}

	public partial class ReservationDetail
	{
		public int Adults;
		public DateTime ArrivalDate;
		public DateTime DepartDate;
		public string CampgroundID;
		public int Children;
		public string ExternalRef;
		public string CampgroundName;
		public int Nights;
		public int PointsEarned;
		public string Status;
	}

	public partial class CardOnFile
	{
		/// <summary>
		/// This is a numeric flag or count, not the card details, which sit in the other fields as
		/// strings.
		/// </summary>
		public int CreditCardOnFile;
		public string CreditCardType;
		public string ExpirationYear;
		public string Last3Digits;
	}
}
