/*
 * Defines the body of an availability search and its reply.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models.Objects.Rest
{
    /// <summary>
    /// The check-in date travels as a string and the stay as a count of nights; site classes and
    /// children's ages are lists of IDs and ages.
    /// </summary>
    public class SearchAvailabilityRequest
    {
        public int ReservationId { get; set; }
        public int CampgroundId { get; set; }
        public string CheckInDate { get; set; }
        public int LengthOfStay { get; set; }
        public List<int> SiteClassIds { get; set; }
        public int EquipmentId { get; set; }
        public int NumberOfAdults { get; set; }
        public List<int> ChildrenAges { get; set; }
        public bool SlideoutsRequested { get; set; }
        public bool TravelingWithPets { get; set; }
        public int EquipmentLength { get; set; }
    }

    /// <summary>
    /// Adds the list of availability details to the shared response fields.
    /// </summary>
    public class SearchAvailabilityResponse : BaseResponse
    {
        public List<SearchAvailabilityDetail> SearchAvailabilityDetails { get; set; }
    }
}
