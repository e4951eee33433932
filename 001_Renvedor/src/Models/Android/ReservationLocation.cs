/*
 * Holds a reservation location's display name and external reference.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class ReservationLocation
    {
        public  string LocationName { get; set; }
        public  string LocationExternalRef { get; set; }

    }
}
