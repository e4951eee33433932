/*
 * Carries the display data for one attraction, with the same shape as the activity model but
 * without documents or browser options. It also provides a fixed table of category labels and a
 * computed photo URL.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;

namespace Renvedor.MobileApplicationV3.ViewModels
{
   public class AttractionViewModel
    {
        public string AttractionID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PlainDescription { get; set; }
        public string Photo { get; set; }
        public int OrderNum { get; set; }
        public Attraction.CategoryTypes Category { get; set; }
        public string ShareLink { get; set; }

        /// <summary>
        /// A fresh dictionary is created on each access; only the Campground and Local categories
        /// get labels.
        /// </summary>
        public static Dictionary<Attraction.CategoryTypes, string> Categories => new Dictionary<Attraction.CategoryTypes, string>()
        {
            {Attraction.CategoryTypes.Campground, "Campground Attraction"},
            {Attraction.CategoryTypes.Local, "Local Area Attraction"}
        };

        public int PhotoContainerHeight { get; set; }
        public int PhotoHeight { get; set; }
        public int PhotoContainerWidth { get; set; }
        public int PhotoWidth { get; set; }
        /// <summary>
        /// Photo follows the host with no separator, so it needs its own leading slash. PhotoHeight
        /// becomes the h value, e.g. height 180 gives "?h=180".
        /// </summary>
        public string PhotoDisplayUrl => $"https://campground-site.example{Photo}?h={PhotoHeight}";

        public List<Link> Links = new List<Link>();
        public List<Address> Addresses = new List<Address>();
    }
}
