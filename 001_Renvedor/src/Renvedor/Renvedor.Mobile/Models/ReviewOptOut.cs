/*
 * Record that reviews were opted out of for a campground, and when.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class ReviewOptOut
    {
        public string CampgroundID { get; set; }
        public string CampgroundName { get; set; }
        public DateTime DateOptedOut { get; set; }
    }
}
