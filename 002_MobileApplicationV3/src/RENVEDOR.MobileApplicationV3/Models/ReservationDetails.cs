/*
 * Plain reservation record that SQLite stores as a table row, holding stay dates, guest counts,
 * pricing and campground details.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    class ReservationDetails
    {
        /// <summary>
        /// SQLite assigns the ID on insert, so new rows need not set it.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string LocationName { get; set; }
        public DateTime ArrivalDate { get; set; }
        public DateTime DepartDate { get; set; }
        /// <summary>
        /// Nights is stored, not computed from the dates, so callers must keep it in step with
        /// them; arrival and departure three days apart means 3.
        /// </summary>
        public int Nights { get; set; }
        public string Status { get; set; }
        public string StatusCode { get; set; }
        public int Adults { get; set; }
        public int Children { get; set; }
        public string ReservationNumber { get; set; }
        public int PointsEarned { get; set; }
        public string CampgroundID { get; set; }
        public string CampgroundName { get; set; }
        public string DiscountCode { get; set; }
        public decimal DiscountAmount { get; set; }
        public string Discount { get; set; }
        public string Site { get; set; }
        /// <summary>
        /// Net, Gross and DiscountAmount are independent stored values; nothing here derives one
        /// from another.
        /// </summary>
        public decimal Net { get; set; }
        public decimal Gross { get; set; }
        public bool Cancelled { get; set; }
        public string ExternalRef { get; set; }
        public Campground Campground{ get; set; }
    }
}
