/*
 * Lists the campgrounds the user viewed recently. On each appearance the page rebuilds its lists
 * and reads the recent IDs from preferences. It fetches each campground and measures its distance
 * from the stored nearby location, or from a fixed fallback position. It then applies the app-wide
 * filter, or marks every item as matching and sorts by distance. Finally it copies view models
 * into the bound collection on the main thread. A separate Appearing handler styles the filter
 * toolbar icon and logs analytics, while tap handlers push map, home, filter and reservation pages
 * onto the flyout's detail navigation stack.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Factories;

namespace Renvedor.MobileApplicationV3.Views.Default.MyStuff
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentCampgrounds : ContentPage
    {
        /// <summary>
        /// Used when converting campground coordinates, so text values are read with a period as
        /// the decimal separator whatever the device culture.
        /// </summary>
        private IFormatProvider _formatProvider = new CultureInfo("en-US").NumberFormat;

        /// <summary>
        /// CampgroundsList is the collection bound to the view; Campgrounds is the working list
        /// filled during the bind and then copied into it on the main thread.
        /// </summary>
        private ObservableCollection<CampgroundListItemViewModel> CampgroundsList;
        private List<CampgroundListItemViewModel> Campgrounds;
        /// <summary>
        /// Kept across appearances, so a later bind with a zero or missing stored location keeps
        /// the previous position.
        /// </summary>
        private Position _currentLocation;
        private readonly Position _defaultLocation = new Position(39.833333, -98.583333, 0);
        private ContentProfile _contentProfile;
        private CampgroundFilter _campgroundFilter;

        public RecentCampgrounds()
        {
            InitializeComponent();
            Appearing += PageAppearing;
        }

        /// <summary>
        /// Wired to the Appearing event, so it runs on every appearance alongside OnAppearing.
        /// </summary>
        private async void PageAppearing(object sender, EventArgs e)
        {
            FontImageSource filterToolbarImageSource = new FontImageSource()
            {
                Glyph = "\uF0B0"
            };

            // An active filter gets a solid red icon, no filter a regular gray one; both use the
            // same large label size.
            if (!RenvedorApp.Current.IsCampgroundFilterEmpty())
            {
                filterToolbarImageSource.FontFamily = "FontAwesomeSolid";
                filterToolbarImageSource.Color = (Color)Application.Current.Resources["Red"];  // global dependency
                filterToolbarImageSource.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                filterToolbarImageSource.FontFamily = "FontAwesomeRegular";
                filterToolbarImageSource.Color = (Color)Application.Current.Resources["Gray"];  // global dependency
                filterToolbarImageSource.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }

            FilterToolbarItem.IconImageSource = filterToolbarImageSource;

            // Analytics - tag page display  
            var analyticEventName = "mystuff_" + this.GetType().Name;
            // The icon is set before this await, and ConfigureAwait(false) lets the analytics call
            // continue off the main thread.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(analyticEventName, null, userId ?? "");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading Page
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
            });

            // The lists are recreated on each appearance so returning to the page does not append
            // to entries from an earlier load.
            Campgrounds = new List<CampgroundListItemViewModel>();
            CampgroundsList = new ObservableCollection<CampgroundListItemViewModel>();
            CampgroundListingListView.ItemsSource = CampgroundsList;

            // Data Bind
            DefaultDataBindAsync().FireAndForgetSafeAsync();

            // Loading Page
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The bind above is not awaited, so this hide is queued right after the bind
                // starts rather than after it finishes.
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
            });
        }

        private async Task DefaultDataBindAsync()
        {
            _contentProfile = RenvedorApp.Current.GetContentProfile();
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            var campgroundBll = new CampgroundsBLL(_contentProfile);

            //  Recently viewed is stored in preferences
            var rcs = await RenvedorApp.Current.Preferences.GetRecentCampgroundsAsync().ConfigureAwait(false);

            // Get Current location
            var currentLocation = await RenvedorApp.Current.Preferences.LocationNearbyLatLong();
            // A null result also passes this test, because null is not equal to 0.0, and is
            // assigned; the null check below then swaps in the default position.
            if (currentLocation?.Latitude != 0.0 && currentLocation?.Longitude != 0.0)
                _currentLocation = currentLocation;

            if (_currentLocation == null)
            {
                _currentLocation = _defaultLocation;
            }

            var haversine = new Haversine();
            var campgroundFilterBll = new CampgroundFilterBLL();
            CampgroundFilter cfFilter = RenvedorApp.Current.CampgroundFilter;

            List<Renvedor.MobileApplicationV3.Models.Campground> campgrounds = new List<Renvedor.MobileApplicationV3.Models.Campground>();

            // Recent entries whose campground cannot be loaded return null and are skipped, so the
            // list may be shorter than the stored recents.
            foreach (var rc in rcs)
            {
                var campground = await campgroundBll
                    .GetCampgroundAsync(rc.CampgroundID, false).ConfigureAwait(false);

                if (campground != null)
                {
                    var myCurrentLocation = new Position()
                    {
                        Latitude = Convert.ToDouble(campground.Latitude, _formatProvider),
                        Longitude = Convert.ToDouble(campground.Longitude, _formatProvider),
                    };

                    // Great-circle distance from the current position to the campground, in the
                    // unit chosen by the DistanceType preference.
                    campground.DistanceFromCurrentLocation =
                        haversine.Distance(_currentLocation, myCurrentLocation, await RenvedorApp.Current.Preferences.DistanceType());

                    campgrounds.Add(campground);
                }
            }

            // With a filter set, FilterCampgrounds takes the list by ref and decides membership
            // and order. Without one, every item is marked as matching and sorted by ascending
            // distance, so 12.5 comes before 40.
            if (cfFilter != null)
            {
                campgroundFilterBll.FilterCampgrounds(ref campgrounds, cfFilter);
            }
            else 
            {
                for (int i = 0; i < campgrounds.Count; i++)
                {
                    Renvedor.MobileApplicationV3.Models.Campground campground = campgrounds[i];
                    campground.IsFilterMatch = true;
                    campground.IsFiltered = true;
                    // Writing the element back keeps the flag changes even if Campground is a
                    // value type.
                    campgrounds[i] = campground;
                }

                campgrounds = campgrounds
                .OrderBy(c => c.DistanceFromCurrentLocation)
                .ToList();
            }

            foreach (var cg in campgrounds)
            {
                // Each row gets the device's maximum photo width and shows its distance as
                // measured from the current location.
                Campgrounds.Add(CampgroundListItemViewModelFactory
                    .Construct(cg, PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile), await RenvedorApp.Current.Preferences.DistanceType(), true, DistanceFromLocationType.Current));
            }

            // Push to UI thread
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Changes to the ObservableCollection update the bound list view, so they are made
                // on the main thread.
                CampgroundsList.Clear();
                foreach (var cg in Campgrounds)
                {
                    CampgroundsList.Add(cg);
                }
                // An empty result shows the empty-state label and hides the clear button.
                if (Campgrounds.Count == 0)
                {
                    NoRecentlyViewedLabel.IsVisible = true;
                    ClearButton.IsVisible = false;
                }
                else
                {
                    NoRecentlyViewedLabel.IsVisible = false;
                    ClearButton.IsVisible = true;
                };
            });
        }

        #region "Search Results list"
        private async void CampgroundCard_NavigateClicked(object sender, EventArgs e)
        {
            // The card raises this event with the boxed campground ID as sender; any other sender
            // type throws on this cast.
            var campgroundId = (int)sender;

            if (campgroundId != 0)
            {
                var bll = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
                var campground = await bll.GetCampgroundAsync(campgroundId, false).ConfigureAwait(false);
                if (campground == null)
                    return;

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Navigation is marshalled to the main thread because the awaited load above
                    // may resume on another thread.
                    await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new MapPage(campground.CampgroundID));
                });
            }
        }

        private void CampgroundListingListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count > 0)
            {
                var selectedItem = e.CurrentSelection[0] as CampgroundListItemViewModel;

                // Resetting SelectedItem raises SelectionChanged again with an empty selection,
                // which the count check ignores; this lets the same row be tapped again.
                if (selectedItem != null)
                {
                    ((CollectionView)sender).SelectedItem = null;

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Campground.HomePage(selectedItem.CampgroundID));
                    });
                }
            }
        }

        /// <summary>
        /// When the filter page is popped, the page reappears and the bind and icon styling run
        /// again with the new filter.
        /// </summary>
        private void Filter_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new FilterPage());
            });
        }

        #endregion
        /// <summary>
        /// Deletes every stored recent campground, then binds a new empty collection. The
        /// Campgrounds working list is left as is until the next appearance recreates it.
        /// </summary>
        private async void clearButton_Clicked(object sender, EventArgs e)
        {
            // _contentProfile is set by the data bind, so this relies on a bind having run first.
            var prefBll = new PreferencesBLL(_contentProfile);
            await prefBll.DeleteAllRecentCampgrounds();
            var cgs = new List<CampgroundListItemViewModel>();
            CampgroundsList = new ObservableCollection<CampgroundListItemViewModel>(cgs);
            CampgroundListingListView.ItemsSource = CampgroundsList;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                NoRecentlyViewedLabel.IsVisible = true;
                ClearButton.IsVisible = false;
            });
        }

        #region "Booking events"
        private void CampgroundListing_BookingClicked(object sender, EventArgs e)
        {
            var button = sender as ImageButton;

            if (button != null)
            {
                // The tapped button's BindingContext is the row's view model, which supplies the
                // campground ID for the modal reservation page.
                var campground = button.BindingContext as CampgroundListItemViewModel;
                if (campground != null)
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushModalAsync(new Campground.ReservePage(campground.CampgroundID, ""));
                    });
            }
        }
        #endregion 
    }
}
