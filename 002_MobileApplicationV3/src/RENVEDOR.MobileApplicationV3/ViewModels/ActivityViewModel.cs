/*
 * Carries the display data for one activity: text, category, share link, photo sizing, browser
 * options, and its links, addresses and documents. It also provides a fixed table of category
 * labels and a computed photo URL.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class ActivityViewModel
    {
        public string ActivityID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PlainDescription { get; set; }
        public string Photo { get; set; }
        public int OrderNum { get; set; }
        public Activity.CategoryTypes Category { get; set; }
        public string ShareLink { get; set; }

        /// <summary>
        /// A new dictionary is built on every access, so changes to a returned copy never reach
        /// later reads; only Campground and Local have labels.
        /// </summary>
        public static Dictionary<Activity.CategoryTypes, string> Categories => new Dictionary<Activity.CategoryTypes, string>()
        {
            {Activity.CategoryTypes.Campground, "Campground Activity"},
            {Activity.CategoryTypes.Local, "Local Area Activity"}
        };

        public int PhotoContainerHeight { get; set; }
        public int PhotoHeight { get; set; }
        public int PhotoContainerWidth { get; set; }
        public int PhotoWidth { get; set; }
        /// <summary>
        /// Photo is appended straight after the host with no separator and PhotoHeight becomes the
        /// h value, e.g. Photo "/p/a.jpg" with PhotoHeight 240 ends in "/p/a.jpg?h=240".
        /// </summary>
        public string PhotoDisplayUrl => $"https://campground-site.example{Photo}?h={PhotoHeight}";
        public BrowserLaunchOptions BrowserLaunchOptions { get; set; }

        /// <summary>
        /// These lists start empty, so they are not null unless something reassigns them.
        /// </summary>
        public List<Link> Links = new List<Link>();
        public List<Address> Addresses = new List<Address>();

        public List<Document> Documents = new List<Document>();
    }
}
