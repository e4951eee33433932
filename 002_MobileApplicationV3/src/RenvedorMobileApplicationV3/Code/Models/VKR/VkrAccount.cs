/*
 * SQLite-storable loyalty account with points, membership level and expiry. The profile and
 * reservations are held both as string columns and as properties marked Ignore. The computed lists
 * split Reservations by arrival date and status.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SQLite;
using Newtonsoft.Json;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class VkrAccount
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string UserID { get; set; }
        public string AccountNumber { get; set; }
        public DateTime DateAdded { get; set; }
        public string MembershipLevel { get; set; }
        /// <summary>
        /// Get-only; it always returns PointsAvailable.
        /// </summary>
        public double PointsCurrent { get { return PointsAvailable; } }
        public double PointsAvailable { get; set; }
        public double PointsTotal { get; set; }
        /// <summary>
        /// Json.NET reads and writes this property under the name loyaltyLifetimeEarnedPoints
        /// instead of the property name.
        /// </summary>
        [JsonProperty(PropertyName = "loyaltyLifetimeEarnedPoints")]
        public double PointsEarned { get; set; }
        public double PointsExpired { get; set; }
        public bool PointsLocked { get; set; }
        public double PointsUsed { get; set; }
        /// <summary>
        /// Json.NET maps this property to loyaltyTermEarnedPoints.
        /// </summary>
        [JsonProperty(PropertyName = "loyaltyTermEarnedPoints")]
        public double PointsMembershipYear { get; set; }
        public string Expiration { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool IsExpired { get; set; }
        public string MostRecentStayArrivalDate { get; set; }
        public string PrimaryInformationData { get; set; }
        public string ReservationsData { get; set; }

        [Ignore]
        public PrimaryInformation PrimaryInformation { get; set; }
        [Ignore]
        public List<ReservationDetail> Reservations { get; set; }
        [Ignore]
        public List<ReservationDetail> UpcomingReservations
        {
            // Upcoming means arriving on or after today's date and not cancelled. An arrival today
            // at 14:00 counts, because it is compared against midnight. All three lists return
            // null when Reservations is null, and a reservation whose Status is null makes the
            // call throw.
            get
            { return this.Reservations?.FindAll(f => f.ArrivalDate >= DateTime.Now.Date && !f.Status.Equals("cancelled", StringComparison.OrdinalIgnoreCase)); }
        }
        [Ignore]
        public List<ReservationDetail> RecentReservations
        {
            // Recent means arriving before today's date and not cancelled; an arrival yesterday is
            // recent.
            get
            { return this.Reservations?.FindAll(f => f.ArrivalDate < DateTime.Now.Date && !f.Status.Equals("cancelled", StringComparison.OrdinalIgnoreCase)); }
        }

        [Ignore]
        public List<ReservationDetail> CancelledReservations
        {
            // Cancelled reservations appear only here, whatever their arrival date.
            get
            { return this.Reservations?.FindAll(f => f.Status.Equals("cancelled", StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>
        /// Every new account starts with an empty CardOnFile.
        /// </summary>
        public CardOnFile CardOnFile = new CardOnFile();

        public string ObveTiaRedeemToken { get; set; }
    }
}
