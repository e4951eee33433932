/*
 * Defines the SQLite rows for a saved availability search and for a child's age.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models.Objects.SQLite
{
    /// <summary>
    /// sqlite-net maps each public property to a column, with ID assigned on insert.
    /// </summary>
    public class SearchAvailability
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Adults { get; set; }
        public bool HasPet { get; set; }
        public bool HasRvSites { get; set; }
        public bool HasCabinLodgingSites { get; set; }
        public bool HasTentSites { get; set; }
        public bool HasSlideOuts { get; set; }
        public string EquipmentType { get; set; }
        public int EquipmentLength { get; set; }
        public int Distance { get; set; }
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Ignore leaves this list out of the table, so the children are not saved or loaded with
        /// the search row.
        /// </summary>
        [Ignore]
        public List<Models.Children> Children { get; set; }
    }

    public class Children
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int Age { get; set; }
    }
}
