/*
 * Models for campground activities and attractions. Each declares its own CategoryTypes enum,
 * ending in NotSelected for activities and Other for attractions, so the two enums are not
 * interchangeable. Only activities carry documents.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    public class Activity
    {
        public enum CategoryTypes
        {
            Campground,
            Local,
            NotSelected
        }

        public string ActivityID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
        public int OrderNum { get; set; }
        public CategoryTypes Category { get; set; }
        /// <summary>
        /// These are public fields rather than properties, and each starts as an empty list, so it
        /// is non-null until reassigned.
        /// </summary>
        public List<Link> Links = new List<Link>();
        public List<Address> Addresses = new List<Address>();
        public List<Document> Documents = new List<Document>();
    }

    public class Attraction
    {
        public enum CategoryTypes
        {
            Campground,
            Local,
            Other
        }

        public string AttractionID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
        public int OrderNum { get; set; }
        public CategoryTypes Category { get; set; }
        /// <summary>
        /// These fields start as empty lists, the same as the activity fields.
        /// </summary>
        public List<Link> Links = new List<Link>();
        public List<Address> Addresses = new List<Address>();
    }
}
