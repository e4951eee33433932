/*
 * Serializable record of a campground, by ID and name, opting out of reviews on a given date.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ReviewOptOut
    {
        public string CampgroundID { get; set; }
        public string CampgroundName { get; set; }
        public DateTime DateOptedOut { get; set; }
    }
}
