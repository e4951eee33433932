/*
 * Holds the bindable state of the home screen: upcoming stays, nearby and favorite campgrounds,
 * prompts, weather, the current user and the display orientation. Each settable property stores
 * its value and raises OnPropertyChanged from BaseViewModel. Computed properties such as
 * IsUserLoggedIn, IsFavoritesVisible and DisplayOrientationIntValue are refreshed by the setters
 * of the values they depend on. The promo command opens an external campaign page on the main
 * thread and shows a short alert if the browser cannot be launched.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using System;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class HomePageViewModel : BaseViewModel
    {
        public ICommand RenvedorPrompt60thCommand { get; }

        public HomePageViewModel()
        {
            // The command takes no parameter and always runs RenvedorPromo.
            RenvedorPrompt60thCommand = new Command(RenvedorPromo);
            // Only UpcomingStays starts as an empty collection; NearbyCampgrounds, PromptItems,
            // WeatherList and FavoriteCampgrounds stay null until assigned.
            UpcomingStays = new ObservableCollection<ReservationDetailsViewModel>();
        }

        private ObservableCollection<ReservationDetailsViewModel> _upcomingStays;
        public ObservableCollection<ReservationDetailsViewModel> UpcomingStays
        {
            get
            {
                return _upcomingStays;
            }
            set
            {
                _upcomingStays = value;
                OnPropertyChanged(nameof(UpcomingStays));
            }
        }

        private ObservableCollection<CampgroundListItemViewModel> _nearbyCampgrounds;
        public ObservableCollection<CampgroundListItemViewModel> NearbyCampgrounds
        {
            get
            {
                return _nearbyCampgrounds;
            }
            set
            {
                _nearbyCampgrounds = value;
                OnPropertyChanged(nameof(NearbyCampgrounds));
            }
        }

        private ObservableCollection<CampgroundListItemViewModel> _favoriteCampgrounds;
        public ObservableCollection<CampgroundListItemViewModel> FavoriteCampgrounds
        {
            get
            {
                return _favoriteCampgrounds;
            }
            set
            {
                _favoriteCampgrounds = value;
                // The setter reads Count, so the assigned collection must not be null. Visibility
                // is computed once per assignment, so adding or removing items in the same
                // collection later does not update IsFavoritesVisible.
                IsFavoritesVisible = _favoriteCampgrounds.Count > 0;
                OnPropertyChanged(nameof(FavoriteCampgrounds));
            }
        }

        private ObservableCollection<PromptItemViewModel> _promptItems;
        public ObservableCollection<PromptItemViewModel> PromptItems
        {
            get
            {
                return _promptItems;
            }
            set
            {
                _promptItems = value;
                OnPropertyChanged(nameof(PromptItems));
            }
        }

        private ObservableCollection<WeatherSummaryViewModel> _weatherList;
        public ObservableCollection<WeatherSummaryViewModel> WeatherList
        {
            get
            {
                return _weatherList;
            }
            set
            {
                _weatherList = value;
                OnPropertyChanged(nameof(WeatherList));
            }
        }

        private bool _isFavoritesVisible;
        public bool IsFavoritesVisible
        {
            get
            {
                return _isFavoritesVisible;
            }
            set
            {
                _isFavoritesVisible = value;
                OnPropertyChanged(nameof(IsFavoritesVisible));
            }
        }

        public bool IsUserLoggedIn
        {
            get
            {
                // True only when a user exists, is flagged as logged in and has a non-blank
                // UserID.
                return User?.IsLoggedIn == true && !string.IsNullOrWhiteSpace(User.UserID);
            }
        }

        private UserViewModel _user;

        public UserViewModel User
        {
            get
            {
                return _user;
            }

            set
            {
                _user = value;
                OnPropertyChanged(nameof(User));
                // IsUserLoggedIn has no backing field, so this notification is the only way
                // bindings learn it changed; editing properties on the same User object does not
                // raise it.
                OnPropertyChanged(nameof(IsUserLoggedIn));
            }
        }

        public bool Is60thPromoVisible
        {
            get
            {
                try
                {
                    // The end is sixty days after a fixed start date and is recomputed against
                    // local time on every read. No change notification is raised, so a bound view
                    // sees a new value only when it reads the property again.
                    var promoEndDate = new DateTime(2022, 6, 23).AddDays(60);
                    if (DateTime.Now < promoEndDate)
                        return true;

                    return false;
                }
                catch
                {
                    // Any exception while computing the date hides the banner instead of
                    // propagating.
                    return false;
                }
            }
        }

        private DisplayOrientation _displayOrientation;

        public DisplayOrientation DisplayOrientation
        {
            get
            {
                return _displayOrientation;
            }

            set
            {
                // Notifications go out only on a real change, and the integer form is notified
                // alongside because it derives from this value.
                if (_displayOrientation != value)
                {
                    _displayOrientation = value;
                    OnPropertyChanged(nameof(DisplayOrientation));
                    OnPropertyChanged(nameof(DisplayOrientationIntValue));
                }
            }
        }

        public int DisplayOrientationIntValue
        {
            get
            {
                // Gives the enum's underlying numeric value, for bindings that need a number
                // rather than the enum.
                return Convert.ToInt16(DisplayOrientation);
            }
        }

        private void RenvedorPromo()
        {
            // Query parameters tag the visit as coming from the mobile home banner.
            var url = "https://www.sixtydays-promo.example/?utm_source=mobile_app&utm_medium=home_banner&utm_campaign=60_days_campaign";
            // The browser launch is moved to the main thread, and errors are caught inside the
            // lambda because the async lambda is not awaited by the command.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                }
                catch (Exception)
                {
                    RenvedorApp.Current.MessageManager.ShortAlert("There was an error trying to open a browser. Please try again.");
                }
            });
        }

    }
}
