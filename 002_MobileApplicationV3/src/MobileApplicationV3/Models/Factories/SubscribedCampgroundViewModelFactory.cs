/*
 * Wraps a campground's ID and name in a subscription view model and attaches the maximum photo
 * width to request.
 */
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class SubscribedCampgroundViewModelFactory
    {
        public static SubscribedCampgroundViewModel Construct(Campground campground, int requestPhotoMaxWidth = 640)
        {
            // A null campground yields null instead of a view model.
            if (campground == null)
            {
                return null;
            }

            return new SubscribedCampgroundViewModel
            {
                CampgroundID = campground.CampgroundID,
                Name = campground.Name,
                PhotoMaxWidth = requestPhotoMaxWidth
            };
        }
    }
}
