/*
 * Serializable amenity set for a campground. It holds length and amp limits, a pool season, bool
 * flags, int-valued amenities and a free-form item list. Three static int constants (0, 1 and 2)
 * sit alongside the int amenities.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class Amenities
    {
        /// <summary>
        /// Values 0, 1 and 2. The int-typed amenities from WirelessInternet to Telephone can hold
        /// these, while the bool amenities can express only two states.
        /// </summary>
        public static int AMENITY_NO = 0;
        public static int AMENITY_YES = 1;
        public static int AMENITY_CHARGE = 2;

        public string AmenityID { get; set; }

        public int MaxLength { get; set; }

        public int MaxAmp { get; set; }

        public bool Pool { get; set; }

		public bool PoolOpenAllYear { get; set; }

		/// <summary>
		/// These are non-nullable DateTime, so an unset date reads as DateTime.MinValue.
		/// </summary>
		public DateTime PoolOpenDate { get; set; }

		public DateTime PoolCloseDate { get; set; }

        public int WirelessInternet { get; set; }

        public int BicycleRentals { get; set; }

        public int CableTv { get; set; }

        public int Fishing { get; set; }

        public int Firewood { get; set; }

        public int HotTubSauna { get; set; }

        public int LpGas { get; set; }

        public int SnackbarFood { get; set; }

        public int ToursShuttle { get; set; }

        public int MiniGolf { get; set; }

        public int Telephone { get; set; }

        public bool ElectricTent { get; set; }

        public bool KampingKitchen { get; set; }

        public bool Pavilion { get; set; }

        public bool RvRental { get; set; }

        public bool EntranceGate { get; set; }

        /// <summary>
        /// Starts empty rather than null on a new instance.
        /// </summary>
        public List<AmenityItem> Items = new List<AmenityItem>();
    }
}
