/*
 * Converts reward-service member data into the mobile VkrAccount model. Construct(VkrMember)
 * builds the account and calls overloads for the primary information and for both reservation
 * arrays. The compiler picks each overload from the argument's service type. Each overload copies
 * fields one by one into a new mobile object, so the result shares no objects with the service
 * response, only the values or references held in those fields.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;

namespace Renvedor.Mobile.Models
{
	public class VkrAccountFactory
	{

		/// <summary>
		/// Builds a VkrAccount from a service member. The member, its CardNumber, its
		/// PrimaryInformation and both reservation arrays must be non-null, since each is
		/// dereferenced or enumerated without checks.
		/// </summary>
		public static VkrAccount Construct(Renvedor.RewardServices.VkrMember vmMember)
		{
			var vaMobileAccount = new VkrAccount()
			{
				CardNumber = vmMember.CardNumber.ToUpper(),
				Expiration = vmMember.Expiration,
				ExpirationDate = vmMember.ExpirationDate,
				IsExpired = vmMember.IsExpired,
				MembershipLevel = vmMember.MembershipLevel,
				MostRecentStayArrivalDate = vmMember.MostRecentStayArrivalDate,
				PointsAvailable = vmMember.PointsAvailable,
				PointsEarned = vmMember.PointsEarned,
				PointsExpired = vmMember.PointsExpired,
				PointsLocked = vmMember.PointsLocked,
				PointsUsed = vmMember.PointsUsed,
				Source = (VkrAccount.Sources)Enum.Parse(typeof(VkrAccount.Sources), vmMember.Source.ToString()),
				PrimaryInformation = VkrAccountFactory.Construct(vmMember.PrimaryInformation),
				RecentReservations = Construct(vmMember.RecentReservations),
                UpcomingReservations = Construct(vmMember.UpcomingReservations)				
			};
			return vaMobileAccount;
		}

		/// <summary>
		/// Copies address, contact and name fields one by one into a new mobile PrimaryInformation;
		/// the argument must not be null.
		/// </summary>
		public static PrimaryInformation Construct(Renvedor.RewardServices.PrimaryInformation piInformation)
		{
			var piMobilePrimaryInformation = new PrimaryInformation()
			{
				AddressLine1 = piInformation.AddressLine1,
				AddressLine2 = piInformation.AddressLine2,
				AddressLine3 = piInformation.AddressLine3,
				AddressType = piInformation.AddressType,
				City = piInformation.City,
				Country = piInformation.Country,
				CountryCode = piInformation.CountryCode,
				EmailAddress = piInformation.EmailAddress,
				EmailType = piInformation.EmailType,
				FirstName = piInformation.FirstName,
				LastName = piInformation.LastName,
				MiddleName = piInformation.MiddleName,
				PhoneNumber = piInformation.PhoneNumber,
				PhoneNumberType = piInformation.PhoneNumberType,
				PostalCode = piInformation.PostalCode,
				PrefixString = piInformation.PrefixString,
				StateProvince = piInformation.StateProvince,
				StateProvinceCode = piInformation.StateProvinceCode,
				Suffix = piInformation.Suffix
			};
			return piMobilePrimaryInformation;
		}

		/// <summary>
		/// Maps each service reservation to a new mobile ReservationDetail, keeping array order. An
		/// empty array gives an empty list, while a null array throws on enumeration, so callers
		/// must pass an array.
		/// </summary>
		public static List<ReservationDetail> Construct(Renvedor.RewardServices.ReservationDetail[] lReservationDetails)
		{
			var lMobileReservationDetails = new List<ReservationDetail>();

			foreach (Renvedor.RewardServices.ReservationDetail rdReservationDetail in lReservationDetails)
			{
				var rdMobileReservationDetail = new ReservationDetail();
				rdMobileReservationDetail.Adults = rdReservationDetail.Adults;
				rdMobileReservationDetail.ArrivalDate = rdReservationDetail.ArrivalDate;
				rdMobileReservationDetail.DepartDate = rdReservationDetail.DepartDate;
				rdMobileReservationDetail.CampgroundID = rdReservationDetail.CampgroundID;
				rdMobileReservationDetail.Children = rdReservationDetail.Children;
				rdMobileReservationDetail.ExternalRef = rdReservationDetail.ExternalRef;
				rdMobileReservationDetail.CampgroundName = rdReservationDetail.CampgroundName;
				rdMobileReservationDetail.Nights = rdReservationDetail.Nights;
				rdMobileReservationDetail.PointsEarned = rdReservationDetail.PointsEarned;
				rdMobileReservationDetail.Status = rdReservationDetail.Status;
				lMobileReservationDetails.Add(rdMobileReservationDetail);
			}
			return lMobileReservationDetails;
		}

		/// <summary>
		/// Copies the four card-on-file fields, which include only the last three digits and the
		/// expiry year, into a new mobile CardOnFile.
		/// </summary>
		public static CardOnFile Construct(Renvedor.RewardServices.CardOnFile cofCardOnFile)
		{
			var cofMobileCardOnFile = new CardOnFile()
			{
				CreditCardOnFile = cofCardOnFile.CreditCardOnFile,
				CreditCardType = cofCardOnFile.CreditCardType,
				ExpirationYear = cofCardOnFile.ExpirationYear,
				Last3Digits = cofCardOnFile.Last3Digits
			};
			return cofMobileCardOnFile;
		}
	}
}
