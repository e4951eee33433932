/*
 * Holds one campground row for a list view and derives its display values from the raw fields.
 * These are an image URL sized by PhotoMaxWidth, a placeholder image name chosen by segmentation,
 * a has-rating flag and a distance label. The computed properties read their inputs on each get
 * and store nothing. Only IsFavorite raises PropertyChanged, through SetProperty and
 * OnPropertyChanged. Every other property is a plain auto-property, so a bound view sees changes
 * to them only if it re-reads them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Models
{
    public class CampgroundListItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsFavorite, written only through SetProperty so that a real change
        /// notifies bindings.
        /// </summary>
        private bool _isFavorite;

        public event PropertyChangedEventHandler PropertyChanged;

        public int CampgroundID { get; set; }
        public string CampgroundAlias { get; set; }
        public string Name { get; set; }
        public string CampgroundImage { get; set; }
        public string DefaultImage { get; set; }
        public string City { get; set; }
        public string StateProvince { get; set; }
        public Campground.SegmentationTypes Segmentation { get; set; }
        public double DistanceFromCurrentLocation { get; set; }
        public double DistanceFromReferenceLocation { get; set; }
        public bool ShowDistance { get; set; }
        public decimal RatingsAverage { get; set; }
        public int RatingsCount { get; set; }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public bool IsSubscribed { get; set; }
        public string ReserveUrl { get; set; }
        public bool? IsFilterMatch { get; set; }
        public int PhotoMaxWidth { get; internal set; }
        public DistanceType DistanceType { get; set; }
        public DistanceFromLocationType DistanceFromLocationType { get; set; }

        public int ListViewRowHeightRequest { get; set; }

        /// <summary>
        /// Prefers DefaultImage over CampgroundImage and appends the chosen path to a fixed host
        /// with a width query taken from PhotoMaxWidth. It returns null only when both are null or
        /// empty. For example, an empty DefaultImage, a CampgroundImage of "/a.jpg" and a
        /// PhotoMaxWidth of 400 produce that path with width=400.
        /// </summary>
        public string PhotoDisplayUrl
        {
            get
            {
                if (String.IsNullOrEmpty(DefaultImage) && String.IsNullOrEmpty(CampgroundImage))
                {
                    return null;
                }
                if (!String.IsNullOrEmpty(DefaultImage))
                {
                    return $"https://campsites.example{DefaultImage}?width={PhotoMaxWidth}&quality=60&cache=yes"; ;
                }
                return $"https://campsites.example{CampgroundImage}?width={PhotoMaxWidth}&quality=60&cache=yes";
            }
        }

        /// <summary>
        /// Picks a placeholder image name from Segmentation. Any value other than the three listed
        /// maps to the generic name.
        /// </summary>
        public string SegmentationLoading
        {
            get
            {
                switch (Segmentation)
                {
                    case Campground.SegmentationTypes.Holiday:
                        return "nophoto_renvedor_logo_holiday";
                    case Campground.SegmentationTypes.Journey:
                        return "nophoto_renvedor_logo_journey";
                    case Campground.SegmentationTypes.Resort:
                        return "nophoto_renvedor_logo_resort";
                    default:
                        return "nophoto_renvedor_logo";
                }
            }
        }

        /// <summary>
        /// True whenever RatingsAverage is nonzero, whatever RatingsCount holds.
        /// </summary>
        public bool HasRating
        {
            get
            {
                if (RatingsAverage == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string DistanceDisplayString
        {
            get {
                    string DistanceTypeString = DistanceType.ToString(); // Miles or Kilometers
                    double Distance = DistanceFromCurrentLocation;
                    // Reference mode uses the distance to the reference location instead. Any
                    // other mode keeps the current-location distance.
                    if (DistanceFromLocationType == Helpers.DistanceFromLocationType.Reference)
                    {
                        Distance = DistanceFromReferenceLocation;
                    }
                    // Math.Round defaults to rounding halves to even, so 2.5 becomes 2 and 1.5
                    // becomes 2.
                    string DistanceString = Math.Round(Distance).ToString();

                    // Format based on distance
                    if (Distance < 1)
                    {
                        // The test uses the unrounded distance, so 0.7 shows the small-distance
                        // text even though it would round to 1. Dropping the last character of the
                        // enum name assumes that name ends in a plural s.
                        return $"{AppResources.Map_Small_Distance} {DistanceTypeString.Substring(0, DistanceTypeString.Length - 1).ToLower()}"; // results in mile or kilometer
                    }
                    else if (DistanceString == "1")
                    {
                        // Reached for distances from 1 up to just under 1.5, since exactly 1.5
                        // rounds to 2. For example, 1.3 with Miles gives "1 mile".
                        return $"{DistanceString} {DistanceTypeString.Substring(0, DistanceTypeString.Length - 1).ToLower()}"; // results in mile or kilometer
                    }
                    else {
                        // All remaining distances use the rounded number with the full lower-cased
                        // enum name. For example, 12.6 with Kilometers gives "13 kilometers".
                        return $"{DistanceString} {DistanceTypeString.ToLower()}"; // results in miles or kilometers
                    }

                }
        }

        /// <summary>
        /// Compares with object.Equals and returns false without raising anything when the values
        /// match. Otherwise it stores the value and raises PropertyChanged with the calling
        /// property's name, which CallerMemberName supplies.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising the event with no subscribers do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
