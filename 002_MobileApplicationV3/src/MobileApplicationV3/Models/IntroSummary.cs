/*
 * Serializable record of one intro summary text, tagged through a nested enum with the category of
 * content it summarizes.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class IntroSummary
    {
        public string IntroSummaryID { get; set; }

        public enum SummaryTypes
        {
            Events,
            Attractions,
            LocalAreaActivities,
            Activities,
            LocalAreaRecreation,
            Recreation,
            HotDeals,
            Amenities,
            /// <summary>
            /// NotSelected is the last member, so a new IntroSummary whose SummaryType is never set
            /// holds Events, not NotSelected.
            /// </summary>
            NotSelected
        }
        public SummaryTypes SummaryType { get; set; }
        public string Summary { get; set; }
    }
}
