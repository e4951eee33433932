/*
 * Defines Amenity, a SQLite row with a charge type, and AmenityFilter, which pairs an amenity with
 * a selected flag.
 */
using SQLite;
using System;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Amenity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public ChargeTypes ChargeType { get; set; }

        /// <summary>
        /// The members keep their implicit values: Charge is 0, NoCharge is 1 and All is 2.
        /// </summary>
        public enum ChargeTypes
        {
            Charge,
            NoCharge,
            All
        }
    }

    public class AmenityFilter
    {
        public AmenityFilter(Amenity amenity, bool selected)
        {
            Amenity = amenity;
            AmenitySelected = selected;
        }

        public Amenity Amenity { get; set; }
        public bool AmenitySelected { get; set; }
    }
}
