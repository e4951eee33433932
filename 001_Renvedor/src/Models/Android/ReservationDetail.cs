/*
 * Holds one reservation as a SQLite row keyed by an auto-incremented ID, and trims the campground
 * ID whenever it is assigned.
 */
using System;
using SQLite;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class ReservationDetail
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        
        public string CampgroundName { get; set; }

        public  DateTime ArrivalDate { get; set; }
        public  DateTime DepartDate { get; set; }
        public  int Nights { get; set; }
        public  string Status { get; set; }
        public  int Adults { get; set; }
        public  int Children { get; set; }
        public  string ExternalRef { get; set; }
        public  int PointsEarned { get; set; }
        string _sCampgroundID;
        public  string CampgroundID
        {
            get { return _sCampgroundID; }
            // Keeps only the text before the first hyphen, so "123-A" is stored as "123"; null or
            // a value without a hyphen is stored unchanged.
            set { if (value != null && value.Contains("-")) _sCampgroundID = value.Substring(0, value.IndexOf("-")); else _sCampgroundID = value; }
        }
    }
}
