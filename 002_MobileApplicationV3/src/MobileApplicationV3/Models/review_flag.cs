/*
 * Serializable record identifying a flagged review by campground, reservation and review IDs, with
 * a status naming the review, its response or all as flagged.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ReviewFlag
    {
        public string CampgroundID { get; set; }
        public string CampgroundName { get; set; }
        public string ReservationID { get; set; }
        public string ReviewID { get; set; }

        public enum FlaggedStatusTypes
        {
            Review,
            Response,
            All
        }
        /// <summary>
        /// An unset FlaggedStatus holds Review, the first enum member.
        /// </summary>
        public FlaggedStatusTypes FlaggedStatus { get; set; }
    }
}
