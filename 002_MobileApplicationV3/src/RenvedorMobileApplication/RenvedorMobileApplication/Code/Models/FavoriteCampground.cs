/*
 * SQLite row that marks a campground as a favorite; every new row starts active.
 */
using System;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class FavoriteCampground
    {
        public FavoriteCampground()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int CampgroundID { get; set; }
        /// <summary>
        /// Stored as a string, produced by DateTime.Now.ToString() in the current culture when the
        /// object is created.
        /// </summary>
        public string DateAdded { get; set; } = DateTime.Now.ToString();
        public bool IsActive { get; set; } = true;
    }
}
