/*
 * Returns a favorite-campground list with inherited error status; the list stays null unless set.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class GetFavoriteCampgroundsResponse : BaseResponse
    {
        public List<ProfileFavoriteCampground> FavoriteCampgrounds { get; set; }
    }
}
