/*
 * Short summary text for one section of a campground intro, tagged with the section it describes.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class IntroSummary
    {
        /// <summary>
        /// Events is value 0 and becomes the default; NotSelected is the last value.
        /// </summary>
        public enum SummaryTypes
        {
            Events,
            Attractions,
            LocalAreaActivities,
            Activities,
            HotDeals,
            Amenities,
			NotSelected
        }

        public string IntroSummaryID { get; set; }
        public SummaryTypes SummaryType { get; set; }
        public string Summary { get; set; }
    }
}
