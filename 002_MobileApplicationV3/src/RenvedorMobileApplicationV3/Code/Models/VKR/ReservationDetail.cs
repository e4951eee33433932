/*
 * SQLite-storable record of one reservation: campground and site, dates and nights, party size,
 * equipment, status, points and payment amounts. The equipment codes exist as an enum, while the
 * EquipmentType property itself is a plain string.
 */
using SQLite;
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ReservationDetail
    {
        /// <summary>
        /// The members take implicit values in declaration order, from A as 0 to V as 15.
        /// </summary>
        public enum EquipmentTypeEnum
        {
            A,
            BM,
            B,
            F,
            HT,
            MH,
            MT,
            O,
            PC,
            RT,
            S,
            T,
            NT,
            TH,
            TT,
            V
        }


        /// <summary>
        /// Backing field for CampgroundID. It stays null until a non-null value is assigned.
        /// </summary>
        private string _campgroundId;
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Alias { get; set; }
        public string CampgroundName { get; set; }
        public string ReservationNumber { get; set; }
        public DateTime ArrivalDate { get; set; }
        public DateTime DepartDate { get; set; }
        /// <summary>
        /// Stored as given; it is not computed from ArrivalDate and DepartDate.
        /// </summary>
        public int Nights { get; set; }
        /// <summary>
        /// VkrAccount compares this with "cancelled", ignoring case, to sort reservations into
        /// upcoming, recent and cancelled.
        /// </summary>
        public string Status { get; set; }
        public int Adults { get; set; }
        public int Children { get; set; }
        public string ExternalRef { get; set; }
        public int PointsEarned { get; set; }
        public int PointsHeld { get; set; }
        public double PointsHeldDollarAmount { get; set; }
        public string SiteNumber { get; set; }
        public string CampgroundAddress { get; set; }
        public DateTime CreationDate { get; set; }
        public int ReservationId { get; set; }
        public decimal RewardsAmount { get; set; }
        public bool Cancelled { get; set; }
        public double TotalDiscountsAmount { get; set; }
        public double DepositAmount { get; set; }
        public double AmountDue { get; set; }
        public string EquipmentType { get; set; }
        public bool HasPets { get; set; }
        public bool HasSlideouts { get; set; }
        public string PricingGroupId { get; set; }
        public string PricingGroupTitle { get; set; }
        public string PricingGroupDescription { get; set; }
        public string PricingGroupPhoto { get; set; }
        public int EquipmentLength { get; set; }
        public string DiscountCode { get; set; }
        public double GrossRegistrationAmount { get; set; }
        public double NetRegistrationAmount { get; set; }
        public double PaymentAmount { get; set; }
        public string HeldBy { get; set; }
        /// <summary>
        /// The setter normalizes the value to an integer string. For example, "0042" becomes "42"
        /// and " 7" becomes "7". Text that is not a number, or that overflows int, becomes "0".
        /// Assigning null is ignored, so the previous value stays.
        /// </summary>
        public string CampgroundID
        {
            get { return _campgroundId; }
            set
            {
                if (value != null)
                {
                    if (int.TryParse(value, out int campgroundId))
                    {
                        _campgroundId = Convert.ToString(campgroundId);
                    }
                    else
                    {
                        _campgroundId = "0";
                    }
                }
            }
        }
    }
}
