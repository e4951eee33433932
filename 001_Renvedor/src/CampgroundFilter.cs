/*
 * Saved campground filter persisted through SQLite, keyed by an auto-increment ID and carrying a
 * name plus amenity and accommodation selections.
 */
using System;
using System.Collections.Generic;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class CampgroundFilter
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// The Data strings are properties, while the lists beside them are public fields
		/// initialized empty, so they start non-null.
		/// </summary>
		public string AmenitiesData { get; set; }
		public List<Amenity> Amenities = new List<Amenity>();

		public string AccomodationsData { get; set; }
		public List<Accomodation> Accomodations = new List<Accomodation>();
	}
}
