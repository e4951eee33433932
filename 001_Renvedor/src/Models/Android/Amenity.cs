/*
 * Describes a campground amenity and its charge type, with ID as an auto-incremented SQLite
 * primary key.
 */
using System;
using SQLite;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class Amenity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public String Name { get; set; }

        public ChargeTypes ChargeType { get; set; }

        public enum ChargeTypes
        {
            Charge,
            NoCharge,
            All
        };



    }
}
