/*
 * Names a favorite campground in a profile by its ID.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class ProfileFavoriteCampground
    {
        public int CampgroundID { get; set; }
    }
}
