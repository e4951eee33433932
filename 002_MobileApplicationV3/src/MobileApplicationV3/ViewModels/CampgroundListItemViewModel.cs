/*
 * Holds the display data for one campground row in a list and turns raw fields into ready-to-bind
 * values: a photo address, a placeholder image name, a distance label and a rating flag. Setters
 * for favourite, availability, error and filter state raise change notifications, so bound views
 * refresh when a later availability search fills them in. The three frame-visibility properties
 * are computed from the search-finished flag and the matching filter flag, which is why those
 * setters also notify the computed names. Tapping a reserve link runs an async command that opens
 * a modal reservation page for the given address.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class CampgroundListItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the notifying properties below; each setter compares against its
        /// field first, so bindings fire only on a real change.
        /// </summary>
        bool _isFavorite;
        /// <summary>
        /// Nullable so a match result can be left unset instead of true or false.
        /// </summary>
        bool? _isFilterMatch;
        bool _hasRVSites;
        bool _hasTentSites;
        bool _hasLogingSites;
        bool _hasSearchAvailabilityFinished;
        bool _hasSearchAvailabilityErrorMessage;
        string _errorMessage;
        bool _filterHasTentSites;
        bool _filterHasRvSites;
        bool _filterHasCabinLodgingSites;
        
        public IAsyncCommand<string> ReserveTappedCommand { get; }

        public CampgroundListItemViewModel()
        {
            // The command's string argument is the reservation address supplied by the binding; it
            // is passed straight to ReserveTapped.
            ReserveTappedCommand = new AsyncCommand<string>(ReserveTapped);
        }
        
        public int CampgroundID { get; set; }

        public string CampgroundAlias { get; set; }

        public string Name { get; set; }

        public string CampgroundImage { get; set; }

        public string DefaultImage { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public Campground.SegmentationTypes Segmentation {get; set;}

        public double DistanceFromCurrentLocation { get; set; }

        public double DistanceFromReferenceLocation { get; set; }

        public bool ShowDistance { get; set; }

        public decimal RatingsAverage { get; set; }

        public int RatingsCount { get; set; }

        public bool IsFavorite 
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                if (value != _isFavorite)
                {
                    _isFavorite = value;
                    OnPropertyChanged(nameof(IsFavorite));
                }
            }
        }

        public bool IsSubscribed { get; set; }

        public string ReserveUrl { get; set; }

        public bool? IsFilterMatch 
        {
            get
            {
                return _isFilterMatch;
            }
            set
            {
                // Unlike most setters here, this one raises a change even when the same value is
                // assigned again.
                _isFilterMatch = value;
                OnPropertyChanged(nameof(IsFilterMatch));
            }
        }

        /// <summary>
        /// Only code in this assembly can set the width; it goes into the photo address query.
        /// </summary>
        public int PhotoMaxWidth { get; internal set; }

        #region Properties used for coordinates
        
        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public DistanceType DistanceType { get; set; }

        public DistanceFromLocationType DistanceFromLocationType { get; set; }

        public int ListViewRowHeightRequest { get; set; }
        
#endregion

        public string PhotoDisplayUrl 
        {
            get
            {
                // DefaultImage wins over CampgroundImage when both are set; null is returned only
                // when both are null or empty, so the view can fall back to a placeholder.
                if (String.IsNullOrEmpty(this.DefaultImage) && String.IsNullOrEmpty(this.CampgroundImage))
                {
                    return null;
                }
                else if (!String.IsNullOrEmpty(this.DefaultImage))
                {
                    // The stored image path is appended to a fixed image host, with the width
                    // capped at PhotoMaxWidth and quality set to 60.
                    return $"https://renvedor.example{this.DefaultImage}?width={PhotoMaxWidth}&quality=60&cache=yes";
                }
                else
                {
                    return $"https://renvedor.example{this.CampgroundImage}?width={PhotoMaxWidth}&quality=60&cache=yes";
                }
            }
        }
        
        public string SegmentationLoading
        {
            get
            {
                // Picks the name of a placeholder image that matches the campground's
                // segmentation; any other segmentation value gets the generic logo.
                switch (this.Segmentation)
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

        public bool HasRating
        {
            get 
            {
                // An average of exactly zero counts as no rating, whatever RatingsCount says.
                return this.RatingsAverage != 0;
            }
        }

        public string DistanceDisplayString
        {
            get
            {
                // The unit label is the enum name of DistanceType, lowercased below.
                string distLabel = System.Convert.ToString(this.DistanceType);
                double dist = this.DistanceFromCurrentLocation;
                // The reference distance replaces the current-location distance only when the
                // location type is Reference.
                if (this.DistanceFromLocationType == DistanceFromLocationType.Reference)
                {
                    dist = this.DistanceFromReferenceLocation;
                }

                // Math.Round rounds halves to even, so 1.5 shows as 2 and 2.5 also shows as 2.
                string distDigits = System.Convert.ToString(Math.Round(dist));

                // This check uses the unrounded value, so 0.6 gives an empty string even though it
                // would round to "1".
                if (dist < 1.0)
                {
                    return "";
                }
                else if (distDigits == "1")
                {
                    // For a rounded value of "1" (any distance from 1.0 up to 1.5), the last
                    // character of the enum name is dropped to make the unit singular.
                    return string.Join(" ", new string[] { distDigits, distLabel.Substring(0, distLabel.Length - 1).ToLower() });
                }
                
                // Any other value keeps the full lowercased name, so 7.4 becomes "7" followed by
                // the plural unit.
                return string.Join(" ", new string[] { distDigits, distLabel.ToLower() });
            }
        }

        # region search availability
        public bool HasRVSites
        {
            get
            {
                return _hasRVSites;
            }
            set
            {
                if (_hasRVSites != value)
                {
                    _hasRVSites = value;
                    OnPropertyChanged(nameof(HasRVSites));
                }
            }
        }

        public bool HasTentSites
        {
            get
            {
                return _hasTentSites;
            }
            set
            {
                if (_hasTentSites != value)
                {
                    _hasTentSites = value;
                    OnPropertyChanged(nameof(HasTentSites));
                }
            }
        }

        public bool HasLodgingSites
        {
            get
            {
                return _hasLogingSites;
            }
            set
            {
                if (_hasLogingSites != value)
                {
                    _hasLogingSites = value;
                    OnPropertyChanged(nameof(HasLodgingSites));
                }
            }
        }

        public bool HasSearchAvailabilityFinished
        {
            get
            {
                return _hasSearchAvailabilityFinished;
            }
            set
            {
                if (value != _hasSearchAvailabilityFinished)
                {
                    _hasSearchAvailabilityFinished = value;
                    OnPropertyChanged(nameof(HasSearchAvailabilityFinished));
                    // These three computed properties read HasSearchAvailabilityFinished, so their
                    // bindings must be told to re-read it.
                    OnPropertyChanged(nameof(IsTentSiteFrameVisible));
                    OnPropertyChanged(nameof(IsCabinLodgingFrameVisible));
                    OnPropertyChanged(nameof(IsRVSiteFrameVisible));
                }
            }
        }

        public bool HasSearchAvailabilityErrorMessage
        {
            get
            {
                return _hasSearchAvailabilityErrorMessage;
            }
            set
            {
                if (value != _hasSearchAvailabilityErrorMessage)
                {
                    _hasSearchAvailabilityErrorMessage = value;
                    OnPropertyChanged(nameof(HasSearchAvailabilityErrorMessage));
                }
            }            
        }

        public string ErrorMessage 
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (value != _errorMessage)
                {
                    _errorMessage = value;
                    OnPropertyChanged(nameof(ErrorMessage));
                }
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so the case-insensitive Equals in the setter
        /// never runs on null.
        /// </summary>
        string _rvReserveUrl = string.Empty;
        public string RvReserveUrl 
        {
            get
            {
                return _rvReserveUrl;
            }
            set
            {
                // A null or empty value is ignored, so once an address is set it can only be
                // replaced by another non-empty one that differs ignoring case, never cleared.
                if (!String.IsNullOrEmpty(value) && !_rvReserveUrl.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    _rvReserveUrl = value;
                    OnPropertyChanged(nameof(RvReserveUrl));
                }
            }
        }

        string _tentReserveUrl = string.Empty;
        public string TentReserveUrl
        {
            get
            {
                return _tentReserveUrl;
            }
            set
            {
                // Same rule as RvReserveUrl: empty input never clears the tent address.
                if (!String.IsNullOrEmpty(value) && !_tentReserveUrl.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    _tentReserveUrl = value;
                    OnPropertyChanged(nameof(TentReserveUrl));
                }
            }            
        }

        string _cabinLodgingReserveUrl = string.Empty;
        public string CabinLodgingReserveUrl 
        {
            get
            {
                return _cabinLodgingReserveUrl;
            }
            set
            {
                // Same rule as RvReserveUrl: empty input never clears the cabin or lodging
                // address.
                if (!String.IsNullOrEmpty(value) && !_cabinLodgingReserveUrl.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    _cabinLodgingReserveUrl = value;
                    OnPropertyChanged(nameof(CabinLodgingReserveUrl));
                }
            }
        }

        public bool FilterHasTentSites 
        {
            get
            {
                return _filterHasTentSites;
            }
            set
            {
                if (value != _filterHasTentSites)
                {
                    _filterHasTentSites = value;
                    OnPropertyChanged(nameof(FilterHasTentSites));
                    // IsTentSiteFrameVisible depends on this flag, so its binding is refreshed
                    // too.
                    OnPropertyChanged(nameof(IsTentSiteFrameVisible));
                }                
            }
        }

        public bool FilterHasRvSites 
        { 
            get
            {
                return _filterHasRvSites;
            }
            set
            {
                if (value != _filterHasRvSites)
                {
                    _filterHasRvSites = value;
                    OnPropertyChanged(nameof(FilterHasRvSites));
                    OnPropertyChanged(nameof(HasSearchAvailabilityFinished));
                    OnPropertyChanged(nameof(IsRVSiteFrameVisible));
                }
            }
        }

        public bool FilterHasCabinLodgingSites 
        {
            get
            {
                return _filterHasCabinLodgingSites;
            }
            set
            {
                if (value != _filterHasCabinLodgingSites)
                {
                    _filterHasCabinLodgingSites = value;
                    OnPropertyChanged(nameof(FilterHasCabinLodgingSites));
                    OnPropertyChanged(nameof(HasSearchAvailabilityFinished));
                    OnPropertyChanged(nameof(IsCabinLodgingFrameVisible));
                }
            }
        }

        public bool IsTentSiteFrameVisible
        {
            get
            {
                // A frame is shown only after the availability search has finished and the filter
                // asks for that site type.
                return HasSearchAvailabilityFinished && FilterHasTentSites;
            }
        }

        public bool IsRVSiteFrameVisible
        {
            get
            {
                return HasSearchAvailabilityFinished && FilterHasRvSites;
            }
        }

        public bool IsCabinLodgingFrameVisible
        {
            get
            {
                return HasSearchAvailabilityFinished && FilterHasCabinLodgingSites;
            }
        }       
#endregion

        /// <summary>
        /// Starts true, so the availability section is shown until something turns it off.
        /// </summary>
        bool _isSearchAvailabilityVisible = true;
        public bool IsSearchAvailabilityVisible
        {
            get
            {
                return _isSearchAvailabilityVisible;
            }
            set
            {
                if (value != _isSearchAvailabilityVisible)
                {
                    _isSearchAvailabilityVisible = value;
                    OnPropertyChanged(nameof(IsSearchAvailabilityVisible));
                }
            }
        }

        public async Task ReserveTapped(string reservationUrl)
        {
            // A null, empty or whitespace address does nothing.
            if (!String.IsNullOrWhiteSpace(reservationUrl))
            {
                // Requires the application's main page to be a MainPage; the reservation page is
                // pushed modally on its Detail navigation stack, with the campground name as the
                // second argument.
                await (Application.Current.MainPage as MainPage).Detail.Navigation.PushModalAsync(new Views.Campground.ReservePage(reservationUrl, this.Name));
            }
        }
    }
}
