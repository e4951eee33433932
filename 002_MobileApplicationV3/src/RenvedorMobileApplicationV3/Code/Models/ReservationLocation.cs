/*
 * A reservation location's display name together with its external reference string.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ReservationLocation
    {
        public ReservationLocation()
        {
        }

        public string LocationName { get; set; }
        public string LocationExternalRef { get; set; }
    }
}
