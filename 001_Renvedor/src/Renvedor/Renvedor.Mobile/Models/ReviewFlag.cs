using System;

namespace Renvedor.Mobile.Models
{
    /// <summary>
    /// Flag a user raises on a review, its response, or both, identifying the campground and
    /// reservation.
    /// </summary>
    [Serializable]
    public class ReviewFlag
    {
        /// <summary>
        /// Review is value 0, so FlaggedStatus defaults to Review.
        /// </summary>
        public enum FlaggedStatusTypes
        {
            Review,
            Response,
            All
        }
        public string CampgroundID { get; set; }
        public string CampgroundName { get; set; }
        public string ReservationID { get; set; }
        public string ReviewID { get; set; }
        public FlaggedStatusTypes FlaggedStatus { get; set; }
    }
}
