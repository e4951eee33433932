/*
 * Wraps availability results with an error message for a failed search.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Objects.SearchAvailability
{
    public class SearchAvailabilityDetails
    {
        public List<SearchAvailabilityDetail> ReservationsDetails { get; set; }
        public string ErrorMessage { get; set; }
    }
}
