/*
 * Maps Activity and Attraction models to view models. It copies their fields and adds a tag-free
 * description, a share link built by CampgroundHelper from the campground alias, a section name,
 * the title and the ID, and photo sizes that the caller passes or that take defaults.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class ActivityViewModelFactory
    {
        /// <summary>
        /// With the defaults, PhotoContainerHeight is 320 and PhotoHeight is 640,
        /// PhotoContainerWidth gets the thumb width 213, and PhotoWidth gets the full width 427.
        /// </summary>
        public static ActivityViewModel Construct(Activity activity, string campgroundAlias, bool wrapDescription, int photoContainerHeight = 320, int photoHeight = 640, int photoThumbWidth = 213, int photoFullWidth = 427)
        {
            // A null model yields null instead of an exception.
            if (activity == null)
            {
                return null;
            }

            // Description goes through WrapHtmlFragment only when wrapDescription is true, so
            // "Swim" becomes "<p>Swim</p>". PlainDescription always strips tags from the raw text,
            // and RemoveHtmlTags returns null for null.
            return new ActivityViewModel
            {
                ActivityID = activity.ActivityID,
                Title = activity.Title,
                Description = wrapDescription ? Utilities.WrapHtmlFragment(activity.Description) : activity.Description,
                PlainDescription = activity.Description.RemoveHtmlTags(),
                Photo = activity.Photo,
                OrderNum = activity.OrderNum,
                Category = activity.Category,
                Links = activity.Links,
                Addresses = activity.Addresses,
                Documents = activity.Documents,
                ShareLink = CampgroundHelper.GetCampgroundShareLink(campgroundAlias, "activities", activity.Title, activity.ActivityID),
                PhotoContainerHeight = photoContainerHeight,
                PhotoHeight = photoHeight,
                PhotoContainerWidth = photoThumbWidth,
                PhotoWidth = photoFullWidth
            };
        }
    }

    public static class AttractionViewModelFactory
    {
        public static AttractionViewModel Construct(Attraction attraction, string campgroundAlias, int photoContainerHeight = 320, int photoHeight = 640, int photoThumbWidth = 213, int photoFullWidth = 427)
        {
            if (attraction == null)
            {
                return null;
            }

            // Attraction descriptions are never wrapped, no documents are copied, and the share
            // link uses the "attractions" section.
            return new AttractionViewModel
            {
                AttractionID = attraction.AttractionID,
                Title = attraction.Title,
                Description = attraction.Description,
                PlainDescription = attraction.Description.RemoveHtmlTags(),
                Photo = attraction.Photo,
                OrderNum = attraction.OrderNum,
                Category = attraction.Category,
                Links = attraction.Links,
                Addresses = attraction.Addresses,
                ShareLink = CampgroundHelper.GetCampgroundShareLink(campgroundAlias, "attractions", attraction.Title, attraction.AttractionID),
                PhotoContainerHeight = photoContainerHeight,
                PhotoHeight = photoHeight,
                PhotoContainerWidth = photoThumbWidth,
                PhotoWidth = photoFullWidth
            };
        }
    }
}
