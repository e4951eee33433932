/*
 * Fetches one page of campground reviews for a site type, fifty per page, through a new reviews
 * client.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ReviewsBLL
    {
        public async Task<List<Review>> GetPagedReviewsAsync(DeviceProfile deviceProfile, int campgroundId, string siteType, int pageNumber)
        {
            var client = new ReviewsApiBLL(deviceProfile, null, AppSettings.ReviewServicesBaseUrl);
            var response = await client.GetReviewDetailsPaged("", campgroundId, pageNumber, 50, "", siteType, "").ConfigureAwait(false);
            // A null or unsuccessful reply gives an empty list instead of null, so callers can
            // bind the result without checks.
            return response?.Success == true ? response.ReviewList : new List<Review>();
        }
    }
}
