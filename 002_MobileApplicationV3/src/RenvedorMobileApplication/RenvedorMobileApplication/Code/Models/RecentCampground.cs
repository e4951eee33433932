/*
 * SQLite row recording that a campground was viewed and when, keyed by an auto-incremented ID.
 */
using System;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class RecentCampground
    {
        public RecentCampground()
        {
        }
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int CampgroundID { get; set; }
        public DateTime DateViewed { get; set; }
    }
}
