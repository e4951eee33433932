/*
 * Returns the favorite-campground record an add request produced, with inherited error status.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class AddFavoriteCampgroundResponse :BaseResponse
    {
        public ProfileFavoriteCampground ProfileFavoriteCampground { get; set; }
    }
}
