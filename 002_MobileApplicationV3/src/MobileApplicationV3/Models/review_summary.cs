/*
 * Serializable rating totals for one campground: an overall count and average, plus rating and
 * count pairs for RV, cabin, tent and special stays.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ReviewSummary
    {
        public int CampgroundID { get; set; }
        public int RatingsCount { get; set; }
        /// <summary>
        /// Nothing here derives AverageRating or RatingsCount from the per-type pairs, so they are
        /// set independently.
        /// </summary>
        public decimal AverageRating { get; set; }
        public decimal RvRating { get; set; }
        public int RvCount { get; set; }
        public decimal CabinRating { get; set; }
        public int CabinCount { get; set; }
        public decimal TentRating { get; set; }
        public int TentCount { get; set; }
        public decimal SpecialRating { get; set; }
        public int SpecialCount { get; set; }
    }
}
