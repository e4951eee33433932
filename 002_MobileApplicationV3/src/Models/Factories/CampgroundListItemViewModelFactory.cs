/*
 * Maps Campground models to CampgroundListItemViewModel objects for list display. It copies the
 * campground's own fields and adds what the caller supplies: photo width, distance unit and which
 * distance applies. It also reads the row height from the running app. The static Construct
 * handles one campground. ConstructCampgroundListItemViewModels calls it for each non-null
 * campground in input order and always selects the reference-location distance.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class CampgroundListItemViewModelFactory
    {
        /// <summary>
        /// ReserveUrl always starts empty. Latitude and Longitude become strings through the
        /// parameterless ToString, so they follow the current culture's number format.
        /// </summary>
        public static CampgroundListItemViewModel Construct(Campground campground, int requestPhotoMaxWidth, DistanceType distanceType, bool showDistance = true, DistanceFromLocationType distanceFromLocationType = DistanceFromLocationType.Current) 
        {
            CampgroundListItemViewModel campgroundListItemModel = new CampgroundListItemViewModel 
            {
                CampgroundID = campground.CampgroundID,
                CampgroundAlias = campground.Alias,
                Name = campground.Name,
                CampgroundImage = campground.CampgroundImage,
                DefaultImage = campground.DefaultImage,
                City = campground.City,
                Segmentation = campground.Segmentation,
                DistanceFromCurrentLocation = campground.DistanceFromCurrentLocation,
                DistanceFromReferenceLocation = campground.DistanceFromReferenceLocation,
                ShowDistance = showDistance,
                RatingsAverage = campground.RatingsAverage,
                RatingsCount = campground.RatingsCount,
                IsFavorite = campground.IsFavorite,
                IsSubscribed = campground.IsSubscribed,
                IsFilterMatch = campground.IsFilterMatch,
                ReserveUrl = string.Empty,
                StateProvince = campground.StateProvince,
                PhotoMaxWidth = requestPhotoMaxWidth,
                DistanceType = distanceType,
                DistanceFromLocationType = distanceFromLocationType,
                ListViewRowHeightRequest = RenvedorApp.Current.CampgroundListViewRowHeight,
                Latitude = campground.Latitude.ToString(),
                Longitude = campground.Longitude.ToString()
            };

            return campgroundListItemModel;
        }

        /// <summary>
        /// Null entries are skipped, so the result can be shorter than the input while the
        /// remaining items keep their order. An empty list gives an empty result, and a null list
        /// throws when the foreach starts. searchAvailabilityViewModel is not read here.
        /// </summary>
        public List<CampgroundListItemViewModel> ConstructCampgroundListItemViewModels(
            List<Campground> campgrounds,
            int photoRequestMaxWidth,
            DistanceType distanceType,
            bool showDistance = true,
            SearchAvailabilityFilterViewModel searchAvailabilityViewModel = null
        )
        {
            List<CampgroundListItemViewModel> campgroundListItems = new List<CampgroundListItemViewModel>();

            foreach (Campground campground in campgrounds)
            {
                if (campground != null)
                {
                    var campgroundListItemModel = new CampgroundListItemViewModel();
                    // Construct receives Reference as the distance source for every item, so each
                    // list item is built for the reference-location distance rather than the
                    // current location. showDistance is not passed here but assigned on the next
                    // line.
                    campgroundListItemModel = Construct(campground, photoRequestMaxWidth, distanceType, distanceFromLocationType: DistanceFromLocationType.Reference);

                    campgroundListItemModel.ShowDistance = showDistance;

                    campgroundListItems.Add(campgroundListItemModel);
                }
            }

            return campgroundListItems;
        }
    }
}
