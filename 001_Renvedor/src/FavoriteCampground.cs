/*
 * SQLite row marking one campground, by CampgroundID, as a favorite.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class FavoriteCampground
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public int CampgroundID { get; set; }

	}
}
