/*
 * Holds express-arrival details for one reservation: whether it is offered and check-in is
 * allowed, the guest's last name and key, the campground and operation IDs, the arrival date, and
 * any pre-check-in error or status.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models.Objects.Reservations
{
    public class ExpressArrival
    {
        public bool IsAvailable { get; set; }
        public bool CanCheckIn { get; set; }
        public string LastName { get; set; }
        public string SecurityKey { get; set; }
        public string CampgroundAlias { get; set; }
        public int CampgroundID { get; set; }
        public int OperationID { get; set; }
        public string ReservationID { get; set; }
        public DateTime ArrivalDate { get; set; }
        public string PreCheckInError { get; set; }
        public string ReservationStatus { get; set; }
    }
}
