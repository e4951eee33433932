/*
 * SQLite row recording one search text and its DateViewed time, keyed by an auto-incremented ID.
 */
using System;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class RecentSearch
    {
        public RecentSearch()
        {
        }
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string SearchText { get; set; }
        public DateTime DateViewed { get; set; }
    }
}
