/*
 * Serializable model of an activity tied to either a campground or its local area, with lists of
 * links, addresses and documents.
 */
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [System.Serializable()]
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

        public Activity.CategoryTypes Category { get; set; }

        /// <summary>
        /// Builds a new dictionary on every read. NotSelected has no entry, so indexing with it
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Activity.CategoryTypes, string> Categories
        {
            get
            {
                Dictionary<Activity.CategoryTypes, string> dRet = new Dictionary<Activity.CategoryTypes, string>();

                dRet.Add(Activity.CategoryTypes.Campground, "Campground Activity");
                dRet.Add(Activity.CategoryTypes.Local, "Local Area Activity");

                return dRet;
            }
        }

        /// <summary>
        /// The lists start empty rather than null on a new instance.
        /// </summary>
        public List<Link> Links = new List<Link>();

        public List<Address> Addresses = new List<Address>();

        public List<Document> Documents = new List<Document>();
    }
}
