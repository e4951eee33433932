/*
 * Merges a campground and a reservation service response into one ExpressArrival. Reservation and
 * check-in state come from the response; alias, campground ID and operation ID come from the
 * campground. Neither argument is null-checked, so both must be non-null.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using Renvedor.MobileApplicationV3.Models.Objects.Reservations;
using Renvedor.MobileApplicationV3.Models.Objects.Rest.Response.Reservations;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class ExpressArrivalFactory
    {
        public ExpressArrival Construct(Campground campground, ExpressArrivalResponse expressArrivalResponse)
        {
            // Values are copied by plain assignment with no checks. The IsAvailable, CanCheckIn
            // and PreCheckInError flags arrive exactly as the response reported them.
            return new ExpressArrival()
            {
                IsAvailable = expressArrivalResponse.IsAvailable,
                CanCheckIn = expressArrivalResponse.CanCheckIn,
                LastName = expressArrivalResponse.LastName,
                SecurityKey = expressArrivalResponse.SecurityKey,
                CampgroundAlias = campground.Alias,
                CampgroundID = campground.CampgroundID,
                OperationID = campground.OperationID,
                ReservationID  = expressArrivalResponse.ReservationID,
                ArrivalDate = expressArrivalResponse.ArrivalDate,
                PreCheckInError = expressArrivalResponse.PreCheckInError,
                ReservationStatus = expressArrivalResponse.ReservationStatus
            };
        }
    }
}
