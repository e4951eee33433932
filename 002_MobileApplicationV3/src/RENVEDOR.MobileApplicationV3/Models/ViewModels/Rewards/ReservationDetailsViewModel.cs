/*
 * Carries one reservation's details for display and derives text from them: the stay date range,
 * the photo URL and a campground ID cut to its first segment. The derived properties are computed
 * from the current fields on every read.
 */
using System;
using System.Linq;

namespace Renvedor.MobileApplicationV3.Models.ViewModels.Rewards
{
    public class ReservationDetailsViewModel
    {
        private string _campgroundId;
        public int ID { get; set; }
        public string ReservationID { get; set; }
        public string CampgroundName { get; set; }
        public DateTime ArrivalDate { get; set; }
        public DateTime DepartDate { get; set; }
        public int Nights { get; set; }
        public string Status { get; set; }
        public int Adults { get; set; }
        public int Children { get; set; }
        public string ExternalRef { get; set; }
        public int PointsEarned { get; set; }
        public string CampgroundImage { get; set; }
        public string DefaultImage { get; set; }
        public bool Cancelled { get; set; }
        public string Site { get; set; }
        public int PhotoMaxWidth { get; internal set; }
        public string CampgroundAddress { get; set; }
        public bool IsValidCampground { get; set; }
        public Campground.SegmentationTypes Segmentation { get; set; }

        public ExpressArrival ExpressArrival {
            get; set;
        }

        public string StayDates
        {
            get
            {
                // Formats each date with a two-digit month and day and a four-digit year, joined
                // by " - "; the slashes follow the current culture's date separator.
                return Convert.ToString(ArrivalDate.ToString("MM/dd/yyyy")  + " - " + DepartDate.ToString("MM/dd/yyyy"));
            }
        }

        public string PhotoDisplayUrl
        {
            get
            {
                // Falls back to the bundled placeholder when neither image is set or when either
                // one already names the placeholder, so the placeholder is never turned into a
                // remote URL.
                if ((string.IsNullOrEmpty(DefaultImage) && string.IsNullOrEmpty(CampgroundImage)) ||
                    (CampgroundImage == "nophoto_renvedor_logo.png" || DefaultImage == "nophoto_renvedor_logo.png"))
                {
                    return "nophoto_renvedor_logo.png";
                }
                // DefaultImage wins when both are set; the name is appended to the configured base
                // URL with PhotoMaxWidth as the width, quality 60 and caching requested.
                var photoToDisplay = string.IsNullOrEmpty(DefaultImage) ? CampgroundImage : DefaultImage;
                return $"{AppSettings.BaseImageUrl}{photoToDisplay}?width={PhotoMaxWidth}&quality=60&cache=yes";
            }
        }
        public string CampgroundID {
            get { return _campgroundId; }
            set
            {
                // Keeps only the text before the first hyphen, e.g. "123-4" becomes "123" and "-5"
                // becomes an empty string; a value without a hyphen is kept whole, and assigning
                // null throws.
                if (value.Contains("-"))
                {
                    _campgroundId = value.Substring(0, value.IndexOf("-"));
                }
                else
                {
                    _campgroundId = value;
                }
            }
        }
    }
}
