/*
 * Serializable record of a campground hero item: a photo or video ID, marketing message,
 * call-to-action text and address, and added and modified timestamps.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class HeroItem
    {
        public string HeroItemID { get; set; }
        public string CampgroundID { get; set; }
        public string Photo { get; set; }
        public string HeroVideoID { get; set; }
        public string MarketingMessage { get; set; }
        public string CallToActionText { get; set; }
        public string CallToActionUrl { get; set; }
        /// <summary>
        /// Unset timestamps hold DateTime.MinValue.
        /// </summary>
        public DateTime DateAdded { get; set; }
        public DateTime DateModified { get; set; }
    }
}
