/*
 * Builds CampgroundFilter objects from the selection lists of the filter screen and tells whether
 * a filter holds any condition. The short overload keeps only the selected items and sets both
 * dates to NoDate; the long overload calls it and then sets the dates and the season.
 * IsFilterEmpty reads the same NoDate value to detect a filter with no dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvedor.MobileApplicationV3.Models;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class FilterHelper
    {
        // A filter without dates holds 1900-01-01, as CampgroundFilterBLL and SavedFilter read it.
        static readonly DateTime NoDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// A null list becomes an empty list, so the filter's lists are never null; unselected
        /// items are dropped.
        /// </summary>
        public static CampgroundFilter SetCampgroundFilter(IEnumerable<AccommodationFilter> accommodationFilters, IEnumerable<AmenityFilter> amenityFilters, IEnumerable<SegmentationFilter> segmentationFilters, bool openAllYear, bool openNow)
        {
            return new CampgroundFilter
            {
                Accommodations = accommodationFilters?.Where(x => x.AccommodationSelected).Select(x => x.Accommodation).ToList() ?? new List<Accommodation>(),
                Amenities = amenityFilters?.Where(x => x.AmenitySelected).Select(x => x.Amenity).ToList() ?? new List<Amenity>(),
                Segmentations = segmentationFilters?.Where(x => x.SegmentationSelected).Select(x => x.Segmentation).ToList() ?? new List<Campground.SegmentationTypes>(),
                OpenAllYear = openAllYear,
                OpenNow = openNow,
                StartDate = NoDate,
                EndDate = NoDate
            };
        }

        public static CampgroundFilter SetCampgroundFilter(IEnumerable<AccommodationFilter> accommodationFilters, IEnumerable<AmenityFilter> amenityFilters, IEnumerable<SegmentationFilter> segmentationFilters, DateTime startDate, DateTime endDate, bool openAllYear, bool openNow, string campgroundSeason)
        {
            // The dates are written over the NoDate values set by the short overload.
            var campgroundFilter = SetCampgroundFilter(accommodationFilters, amenityFilters, segmentationFilters, openAllYear, openNow);
            campgroundFilter.StartDate = startDate;
            campgroundFilter.EndDate = endDate;
            campgroundFilter.CampgroundSeason = campgroundSeason;
            return campgroundFilter;
        }

        /// <summary>
        /// Null counts as empty. Only StartDate is compared with NoDate, so a filter whose only set
        /// field is EndDate is reported as empty; a null or "" season also counts as empty.
        /// </summary>
        public static bool IsFilterEmpty(CampgroundFilter campgroundFilter)
        {
            return campgroundFilter == null
                || ((campgroundFilter.Accommodations == null || campgroundFilter.Accommodations.Count == 0)
                    && (campgroundFilter.Amenities == null || campgroundFilter.Amenities.Count == 0)
                    && (campgroundFilter.Segmentations == null || campgroundFilter.Segmentations.Count == 0)
                    && !campgroundFilter.OpenAllYear
                    && !campgroundFilter.OpenNow
                    && campgroundFilter.StartDate == NoDate
                    && string.IsNullOrEmpty(campgroundFilter.CampgroundSeason));
        }
    }
}
