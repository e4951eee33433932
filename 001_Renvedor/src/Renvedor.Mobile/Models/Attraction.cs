/*
 * Serializable model of an attraction tied to either a campground or its local area, with its
 * links and addresses.
 */
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [System.Serializable()]
    public class Attraction
	{
        public enum CategoryTypes
        {
            Campground,
            Local,
            NotSelected
        }

        public string AttractionID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Photo { get; set; }

        public int OrderNum { get; set; }

        public Attraction.CategoryTypes Category { get; set; }

        /// <summary>
        /// Builds a new dictionary on every read. NotSelected has no entry, so indexing with it
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Attraction.CategoryTypes, string> Categories
        {
            get
            {
                Dictionary<Attraction.CategoryTypes, string> dRet = new Dictionary<Attraction.CategoryTypes, string>();

                dRet.Add(Attraction.CategoryTypes.Campground, "Campground Attraction");
                dRet.Add(Attraction.CategoryTypes.Local, "Local Area Attraction");

                return dRet;
            }
        }

        /// <summary>
        /// Both lists start empty rather than null on a new instance.
        /// </summary>
        public List<Link> Links = new List<Link>();

		public List<Address> Addresses = new List<Address>();
	}
}
