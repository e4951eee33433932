/*
 * A response carrying a list of reviews.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class ReviewResponse : BaseResponse
    {
        public List<Review> ReviewList { get; set; }
    }
}
