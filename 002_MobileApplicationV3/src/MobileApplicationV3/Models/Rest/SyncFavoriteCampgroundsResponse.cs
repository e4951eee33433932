/*
 * Returns a SyncSuccess flag and a favorite-campground list, separate from the inherited Success
 * flag.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class SyncFavoriteCampgroundsResponse : BaseResponse
    {
        public bool SyncSuccess { get; set; }
        public List<ProfileFavoriteCampground> FavoriteCampgrounds { get; set; }
    }
}
