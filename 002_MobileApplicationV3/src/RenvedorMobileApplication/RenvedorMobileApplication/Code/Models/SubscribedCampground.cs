/*
 * SQLite row recording one campground the user is subscribed to, keyed by an auto-incremented ID.
 */
using System;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class SubscribedCampground
    {
        public SubscribedCampground()
        {
        }
        [PrimaryKey, AutoIncrement]
        public int  ID { get; set; }
        public int CampgroundID { get; set; }
    }
}
