/*
 * Models a member account as cached on the device: credentials, card number, membership level,
 * point totals, expiration data, a card-on-file summary, primary information and reservation
 * lists. ID is an auto-incremented SQLite primary key, and Source records which of two sources the
 * account came from.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Renvedor.MobileApplicationV3.Models;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class VkrAccount
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Password { get; set; }

        public DateTime DateStored { get; set; }

        public string CardNumber { get; set; }

        public string MembershipLevel { get; set; }

        /// <summary>
        /// Derived on every read and never stored. For example, 500 available and 120 locked give
        /// 380.
        /// </summary>
        public double PointsCurrent { get { return PointsAvailable - PointsLocked; } }

        public double PointsAvailable { get; set; } 

        public double PointsEarned { get; set; }

        public double PointsExpired { get; set; }

        public double PointsLocked { get; set; }

        public double PointsUsed { get; set; }

        public Sources Source { get; set; }

        public string Expiration { get; set; }

        public DateTime ExpirationDate { get; set; }

        public bool IsExpired { get; set; }

        public string MostRecentStayArrivalDate { get; set; }

        /// <summary>
        /// The nested objects and lists here are public fields, not properties. They start as empty
        /// instances, so they are not null unless code assigns null to them.
        /// </summary>
        public CardOnFile CardOnFile = new CardOnFile();

        public string PrimaryInformationData { get; set; }

        public PrimaryInformation PrimaryInformation = new PrimaryInformation();

        public string RecentReservationsData { get; set; }

        public List<ReservationDetail> RecentReservations = new List<ReservationDetail>();

        public string UpcomingReservationsData { get; set; }

        public List<ReservationDetail> UpcomingReservations = new List<ReservationDetail>();

        public List<ReservationDetail> CancelledReservations = new List<ReservationDetail>();

        public string ObveTiaRedeemToken { get; set; }

        public enum Sources
        {
            Kampsight,
            SmartButton
        };
    }
}
