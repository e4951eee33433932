/*
 * Pairs a stored CampgroundFilter with a selection flag and builds a readable, comma-separated
 * summary of the filter's criteria for display.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    public class SavedFilter
    {
        public SavedFilter(CampgroundFilter filter, bool selected)
        {
            CampgroundFilter = filter;

            //build a filter summary string
            string summary = string.Empty;

            if (filter.OpenNow)
            {
                summary += "Open Now, ";
            }

            if (filter.OpenAllYear)
            {
                summary += "Open All Year, ";
            }

            // A date equal to 1900-01-01 at midnight counts as unset, and the date range is listed
            // only when neither end equals it.
            DateTime nullDate = new DateTime(1900, 01, 01, 0, 0, 0);

            if ((filter.StartDate != nullDate) && (filter.EndDate != nullDate))
            {
                // In the MM/dd/yyyy custom format, "/" is replaced by the current culture's date
                // separator.
                summary += "Open Between " + filter.StartDate.ToString("MM/dd/yyyy") + " and " + filter.EndDate.ToString("MM/dd/yyyy") + ", ";
            }

            // Null lists are skipped. Each accommodation, amenity and segmentation appends its
            // text followed by ", ".
            if (filter.Accommodations != null)
            {
                foreach (Accommodation accommodation in filter.Accommodations)
                {
                    summary += accommodation.Name + ", ";
                }
            }

            if (filter.Amenities != null)
            {
                foreach (Amenity amenity in filter.Amenities)
                {
                    summary += amenity.Name + ", ";
                }
            }

            if (filter.Segmentations != null)
            {
                // Segmentations are written by their enum member name.
                foreach (Campground.SegmentationTypes segmentation in filter.Segmentations)
                {
                    summary += segmentation.ToString() + ", ";
                }
            }

            // Every part ends in ", ", so the last two characters are dropped. For example, "Open
            // Now, Open All Year, " becomes "Open Now, Open All Year", and an empty summary stays
            // empty.
            if (!String.IsNullOrWhiteSpace(summary))
            {
                //remove the extra , and space at the end
                summary = summary.Remove(summary.Length - 2);
            }


            FilterListString = summary;
            FilterSelected = selected;

        }

        public CampgroundFilter CampgroundFilter { get; set; }
        public string FilterListString { get; set; }
        public bool FilterSelected { get; set; }
    }
}
