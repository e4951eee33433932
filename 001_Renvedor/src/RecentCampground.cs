/*
 * SQLite row recording that a campground, by CampgroundID, was viewed and when.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class RecentCampground
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public int CampgroundID { get; set; }
        public DateTime DateViewed { get; set; }

	}
}
