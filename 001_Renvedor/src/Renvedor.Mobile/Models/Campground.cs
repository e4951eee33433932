/*
 * Serializable model holding everything shown about one campground: identity, contacts, location,
 * descriptive text, content counts, reservation rules and nested models such as host, season and
 * amenities. The ID is stored as an int but exposed as a zero-padded string. Among the list
 * members only Domains is pre-created; the other lists and sets stay null until assigned.
 */
using System.Collections.Generic;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class Campground
    {
		/// <summary>
		/// Backing int for CampgroundID.
		/// </summary>
		private int _iCampgroundID;
		
        public enum SegmentationTypes
        {
            Standard,
            Journey,
            Holiday,
            Resort
        }

		/// <summary>
		/// Letter codes used as they stand.
		/// </summary>
		public enum SiteTypeCodes
		{
			R,
			K,
			T,
			S
		}

        /// <summary>
        /// The getter pads to five digits, so a stored 42 reads "00042". The setter parses with
        /// Convert.ToInt32, so "00042" stores 42 and null stores 0. Non-numeric text throws
        /// FormatException. Values above 99999 print more than five digits, and -42 prints
        /// "-00042".
        /// </summary>
        public string CampgroundID
        {
            get
            {
                return this._iCampgroundID.ToString("D5");
            }
            set
            {
                this._iCampgroundID = System.Convert.ToInt32(value);
            }
        }

        public string Name { get; set; }

        public string Alias { get; set; }

        public string PhoneNumberReservation { get; set; }

        public string PhoneNumberInformation { get; set; }

        public string EmailAddress { get; set; }

        public string FaxNumber { get; set; }

        public string WebsiteUrl { get; set; }

        public string ExternalWebsiteUrl { get; set; }

        public string Alert { get; set; }

        public string AlertID { get; set; }

        /// <summary>
        /// CampgroundInfoWindowAdapter picks the marker logo from this value.
        /// </summary>
        public SegmentationTypes Segmentation { get; set; }

        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        /// <summary>
        /// The distances are double while the coordinates are decimal, so any calculation between
        /// them needs a conversion.
        /// </summary>
        public double DistanceFromCurrentLocation { get; set; }

        public double DistanceFromReferenceLocation { get; set; }

        public string Address { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string StateProvinceCode { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string IntroductionMessage { get; set; }

        public string DescriptionMessage { get; set; }

        public string DrivingDirections { get; set; }

        public string DirectoryCopy { get; set; }

		public int EventCount { get; set; }

		public int EventLocalCount { get; set; }

		public int EventCampgroundCount { get; set; }

        public int HotDealCount { get; set; }

		public int HotDealActiveWebCount { get; set; }

		public int PhotoAlbumCount { get; set; }

		public int NewsCount { get; set; }

		public int VideoCount { get; set; }

		public int VirtualTourCount { get; set; }

		public int AttractionCount { get; set; }

		public int ActivityCount { get; set; }

		public int ActivityLocalCount { get; set; }

		public int ActivityCampgroundCount { get; set; }

		public int PhotoCount { get; set; }

		public int CoverPhotoCount { get; set; }

		public bool HasGroups { get; set; }

		public bool HasExtendedStays { get; set; }

		public int GeneralInfoCount { get; set; }

		public string LocatorMap { get; set; }

		public string CampgroundImage { get; set; }

		public string SiteMapImage { get; set; }

		public string SiteMapPdf { get; set; }

		public Host CampgroundHost { get; set; }

		public Season CampgroundSeason { get; set; }

		public Amenities CampgroundAmenities { get; set; }

		/// <summary>
		/// Sets, so adding a duplicate amenity or accommodation name has no effect.
		/// </summary>
		public HashSet<string> FilterAmenities { get; set; }

		public HashSet<string> FilterAccomodations { get; set; }

		/// <summary>
		/// The only list here that starts non-null. SocialLinks, Awards, SiteTypeImages, Closures
		/// and CoverPhotos default to null.
		/// </summary>
		public List<Domain> Domains = new List<Domain>();

		public List<SocialLink> SocialLinks { get; set; }

		public List<Award> Awards { get; set; }

		public bool HasScoutProgram { get; set; }

		public string ScoutProgramDescription { get; set; }

		public int KampGreenProgram { get; set; }

		public List<SiteImage> SiteTypeImages { get; set; }

		public bool ActivateReservations { get; set; }

		/// <summary>
		/// Non-nullable, so an unset date reads as DateTime.MinValue.
		/// </summary>
		public System.DateTime LastReservationDate { get; set; }

		public List<Closure> Closures { get; set; }

		public string ClosureList { get; set; }

		public int AdultChargeAge { get; set; }

		public int KidChargeAge { get; set; }

		public string SpecialDescription { get; set; }

		public string ReservationEmailAddress { get; set; }

		public string TimeDifference { get; set; }

		public int TimeDifferenceMtn { get; set; }

		public string CancellationPolicy { get; set; }

		public string ConfirmationNotes { get; set; }

		public string SiteInformation { get; set; }

		public string KidPolicy { get; set; }

		public decimal VkrTaxRate { get; set; }

		public MarketingMessage MarketingMessage { get; set; }

		public List<CoverPhoto> CoverPhotos { get; set; }

		public int RatingsCount { get; set; }

		public decimal RatingsAverage { get; set; }

		public bool IsFavorite { get; set; }

		/// <summary>
		/// Nullable, so null (not yet decided) stays distinct from false.
		/// </summary>
		public bool? IsFiltered { get; set; }

		public bool? IsFilterMatch { get; set; }
	}
}
