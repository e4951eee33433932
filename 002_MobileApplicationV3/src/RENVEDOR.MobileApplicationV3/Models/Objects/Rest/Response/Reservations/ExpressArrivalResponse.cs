/*
 * Carries the server's express-arrival answer on top of the shared response fields; its fields
 * match ExpressArrival's, minus the campground alias, campground ID and operation ID.
 */
using System;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models.Objects.Rest.Response.Reservations
{
    public class ExpressArrivalResponse : BaseResponse
    {
        public bool IsAvailable { get; set; }
        public bool CanCheckIn { get; set; }
        public string LastName { get; set; }
        public string SecurityKey { get; set; }
        public string ReservationID { get; set; }
        public DateTime ArrivalDate { get; set; }
        public string PreCheckInError { get; set; }
        public string ReservationStatus { get; set; }
    }
}
