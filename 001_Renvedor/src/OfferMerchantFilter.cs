/*
 * SQLite-stored saved filter for offers and merchants: name, offer type, search term, location,
 * category and distance.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class OfferMerchantFilter
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public string Name { get; set; }
        public string OfferType { get; set; }
        public string SearchTerm { get; set; }
        public string SearchLocation { get; set; }
        public string Category { get; set; }
        public int Distance { get; set; }

	}
}
