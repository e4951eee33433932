/*
 * Holds everything the app shows about one campground: contact details, location, content counts,
 * photos, policies, ratings and nested objects such as host, season and awards. Most members are
 * plain auto-properties with no logic. The two computed getters, AccommodationsList and
 * AmenitiesList, turn the raw Accomodations and Amenities strings into sets of display strings.
 * Each of those strings may hold either an integer bit mask, which is handed to the campground
 * factories, or a comma-separated list of codes parsed here. Reading AmenitiesList can also fill
 * CampgroundAmenities, so the order in which callers read these members matters.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models.Factories.Campgrounds;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;

namespace Renvedor.MobileApplicationV3.Models
{
    /// <summary>
    /// Marked serializable, so binary serialization of a Campground also needs every type it
    /// references, including the nested model types in its lists, to be serializable.
    /// </summary>
    [Serializable]
    public class Campground
    {
        public int CampgroundID { get; set; }
        public int OperationID { get; set; }
        public bool IsK2 { get; set; }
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

        public enum SegmentationTypes
        {
            Standard,
            Journey,
            Holiday,
            Resort
        }
        /// <summary>
        /// An unset Segmentation is Standard, the enum's first member with value 0.
        /// </summary>
        public SegmentationTypes Segmentation { get; set; }

        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        /// <summary>
        /// Distances are double, while the Latitude and Longitude above are decimal.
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
        public int BackgroundPhotoCount { get; set; }
        public bool HasGroups { get; set; }
        public bool HasExtendedStays { get; set; }
        public int GeneralInfoCount { get; set; }
        public string LocatorMap { get; set; }
        public string CampgroundImage { get; set; }
        public string DefaultImage { get; set; }
        public string SiteMapImage { get; set; }
        public string SiteMapPdf { get; set; }

        /// <summary>
        /// None of these nested objects or lists is created by the class, so each stays null until
        /// something assigns it.
        /// </summary>
        public Host CampgroundHost { get; set; }
        public Season Season { get; set; }
        public Amenities CampgroundAmenities { get; set; }
        public List<SocialLink> SocialLinks { get; set; }
        public List<Award> Awards { get; set; }
        public bool HasScoutProgram { get; set; }
        public string ScoutProgramDescription { get; set; }
        public int KampGreenProgram { get; set; }

        public List<SiteImage> SiteTypeImages { get; set; }
        public List<FoodService> FoodServices { get; set; }

        public bool ActivateReservations { get; set; }
        /// <summary>
        /// Not nullable, so a campground that never had this set holds DateTime.MinValue.
        /// </summary>
        public DateTime LastReservationDate { get; set; }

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

        //hours of operation
        public List<OperatingHours> OperatingHours { get; set; }

        public SpecialCondition SpecialCondition { get; set; }
        public MarketingMessage MarketingMessage { get; set; }
        public List<CoverPhoto> CoverPhotos { get; set; }
        /// <summary>
        /// A public field rather than a property, initialised to an empty list so it is never null
        /// on a new object, unlike the list properties around it.
        /// </summary>
        public List<Domain> Domains = new List<Domain>();

        public int RatingsCount { get; set; }
        public decimal RatingsAverage { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsSubscribed { get; set; }

        /// <summary>
        /// Nullable, so each filter flag has three states: null, true and false.
        /// </summary>
        public bool? IsFiltered { get; set; }
        public bool? IsFilterMatch { get; set; }

        public List<BackgroundPhoto> BackgroundPhotos { get; set; }

        public List<HeroItem> HeroItems { get; set; }

        /// <summary>
        /// Raw amenity data read by AmenitiesList: either an integer bit mask written as text or a
        /// comma-separated list of codes.
        /// </summary>
        public string Amenities { get; set; }

        /// <summary>
        /// Raw accommodation data read by AccommodationsList, in the same two forms as Amenities.
        /// </summary>
        public string Accomodations { get; set; }

        /// <summary>
        /// Builds a new set on every read, so changing the returned set does not change the
        /// campground. A null Accomodations gives an empty set.
        /// </summary>
        public HashSet<string> AccommodationsList
        {
            get
            {
                HashSet<string> accommodationsHashSet = new HashSet<string>();
                // A numeric string such as "6" is treated as a bit mask and decoded entirely by
                // AccommodationFactory, so no code letters are read in that case.
                if (int.TryParse(Accomodations, out int bitwise))
                {
                    accommodationsHashSet = AccommodationFactory.ConstructAccomodations(bitwise);
                }
                else if (Accomodations != null)
                {
                    // Example: "R, K, A" splits into three codes and yields {RV Site, Cabins &
                    // Lodging}, because K and A map to the same name and the set drops the repeat.
                    var accommodationsList = Accomodations.Split(',');
                    foreach (var accommodation in accommodationsList)
                    {
                        var accom = new Accommodation();
                        accom.Code = accommodation.Trim();
                        // Codes are matched case-sensitively after trimming. A code with no case
                        // here leaves Name as the Accommodation constructor set it, and that value
                        // is still added below.
                        switch (accommodation.Trim())
                        {
                            case "R":
                                accom.Name = "RV Site";
                                break;
                            case "T":
                                accom.Name = "Tent Site";
                                break;
                            case "K":
                                accom.Name = "Cabins & Lodging";
                                break;
                            case "A":
                                accom.Name = "Cabins & Lodging";
                                break;
                            case "S":
                                accom.Name = "Unique";
                                break;
                            default:
                                break;
                        }
                        // Adding to a HashSet ignores repeats, so each display name appears once,
                        // whatever the input order.
                        accommodationsHashSet.Add(accom.Name);
                    }
                }

                return accommodationsHashSet;
            }
        }

        /// <summary>
        /// Each member is a single bit, so values combine with bitwise OR. For example, TentSite
        /// (2) plus RVSite (4) gives 6, and a flag is present when (value &amp; flag) != 0.
        /// </summary>
        [Flags]
        public enum AccommodationFlags
        {
            Unique = 1 << 0,
            TentSite = 1 << 1,
            RVSite = 1 << 2,
            CabinsLodging = 1 << 3,
            Groups = 1 << 4,
            ExtendedStays = 1 << 5,
            KampGreen = 1 << 6,
            KampK9 = 1 << 7,
            FathersDay = 1 << 8,
            VKRAppreciation = 1 << 9,
            CareCamps = 1 << 10
        }
        /// <summary>
        /// Bit flags in the same style, using bits 0 to 13. For example, Pool (1), Fishing (2) and
        /// WirelessInternet (256) together make 259.
        /// </summary>
        [Flags]
        public enum AmenityFlags
        {
            Pool = 1 << 0,
            Fishing = 1 << 1,
            CableTv = 1 << 2,
            MiniGolf = 1 << 3,
            KampingKitchen = 1 << 4,
            BicycleRentals = 1 << 5,
            HotTubSauna = 1 << 6,
            SnackbarFood = 1 << 7,
            WirelessInternet = 1 << 8,
            LpGas = 1 << 9,
            Firewood = 1 << 10,
            Pavilion = 1 << 11,
            ToursShuttle = 1 << 12,
            Dogpark = 1 << 13,
        }


        /// <summary>
        /// Returns the amenity set and, as a side effect, may set CampgroundAmenities. A numeric
        /// Amenities string goes through AmenitiesFactory and any other non-null string is split on
        /// commas. A null string, or a mask the factory turns into null, gives an empty set.
        /// </summary>
        public HashSet<string> AmenitiesList
        {
            get
            {
                if (int.TryParse(Amenities, out int bitwise))
                {
                    var amenities = AmenitiesFactory.ConstructAmenities(bitwise);
                    if(amenities!= null)
                    {
                        // Fills CampgroundAmenities only while it is still null, so an Amenities
                        // object assigned earlier is kept. The returned set is still built from
                        // the mask.
                        if(CampgroundAmenities == null)
                        {
                            CampgroundAmenities = amenities;
                        }

                        return AmenitiesFactory.ConvertAmenitiesToHash(amenities);
                    }
                }
                else if (Amenities != null)
                {
                    // Unlike AccommodationsList, codes here are only trimmed and kept as given,
                    // not mapped to display names. Empty entries, such as the one after a trailing
                    // comma, are kept as empty strings.
                    HashSet<string> ams = new HashSet<string>();
                    var amenitiesList = Amenities.Split(',');
                    foreach (var item in amenitiesList)
                    {
                        ams.Add(item.Trim());
                    }
                    return ams;
                }
                
                return new HashSet<string>();
            }
        }


        /// <summary>
        /// These letters match the codes R, K, T and S handled in AccommodationsList. The code A
        /// handled there has no member here.
        /// </summary>
        public enum SiteTypeCodes
        {
            R,
            K,
            T,
            S
        }

        public List<ExtendedStay> ExtendedStays { get; set; }
        public List<AccentPhoto> AccentPhotos { get; set; }
        public List<BlogPost> BlogPosts { get; set; }
        public Group Group { get; set; }
    }
}
