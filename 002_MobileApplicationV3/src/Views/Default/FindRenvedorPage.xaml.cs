/*
 * Code-behind for a campground search page: it binds a FindRenvedorPageViewModel, tracks
 * connectivity while the page is shown, and turns taps on result cards into navigation to the
 * campground home, reservation or map pages. Appearing work is split in two. OnAppearing sets
 * connectivity and the filter, then attaches PageAppearing, which restyles the filter toolbar icon
 * and logs a page-load analytics event. As results scroll into view and availability dates are
 * valid, it fetches availability for each visible result still pending. Results that end up hidden
 * or in error are moved to the end of the collection.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Interfaces;
using Renvedor.MobileApplicationV3.Models.Objects.SearchAvailability;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Views.Campground;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class FindRenvedorPage : IHasCollectionView
    {
        private Position _searchPosition;
        private FindRenvedorPageViewModel _findARenvedorViewPageViewModel;
        private ContentProfile _contentProfile;
        private DeviceProfile _deviceProfile;
        private CancellationTokenSource _tokenSource;
        private CampgroundsBLL _campgroundsBLL;

        /// <summary>
        /// Explicit interface member that exposes the XAML results list to any view model given
        /// this page as its View.
        /// </summary>
        CollectionView IHasCollectionView.CollectionView => CampgroundResultsCollectionView;

        public FindRenvedorPage()
        {
            InitializeComponent();
            _contentProfile = RenvedorApp.Current.GetContentProfile();
            _deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            _tokenSource = new CancellationTokenSource();
            // One CampgroundsBLL instance is kept for the page's lifetime and reused for every
            // campground fetch and every ReservationsBLL built during scrolling.
            _campgroundsBLL = new CampgroundsBLL(_contentProfile);
            _findARenvedorViewPageViewModel = new FindRenvedorPageViewModel();
            BindingContext = _findARenvedorViewPageViewModel;

            // When HomePage sends "focusSearchEntry", the search bar is focused; the focus call is
            // marshalled to the main thread because the message may arrive on another thread.
            MessagingCenter.Subscribe<HomePage>(this, "focusSearchEntry", (sender) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.CampgroundSearchBar.Focus();
                });
            });
        }

        protected override void OnBindingContextChanged()
        {
            // Hands this page to a view model that implements IHasCollectionViewModel, so the view
            // model can reach CampgroundResultsCollectionView through IHasCollectionView.
            if (BindingContext is IHasCollectionViewModel ihasCollectionView)
            {
                ihasCollectionView.View = this;
            }
            base.OnBindingContextChanged();
        }

        protected override void OnDisappearing()
        {
            // Detaches the handlers attached in OnAppearing, so each showing of the page has
            // exactly one subscription of each and repeated visits do not stack duplicate
            // handlers.
            base.Appearing -= PageAppearing;
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// Runs after OnAppearing on each showing, because Xamarin.Forms raises the Appearing event
        /// after calling OnAppearing and the handler is attached inside OnAppearing.
        /// </summary>
        private async void PageAppearing(object sender, EventArgs e)
        {
            var fontType = new FontImageSource()
            {
                Glyph = "\uF0B0"
            };

            // When the filter is empty, use the regular variant
            if (!RenvedorApp.Current.IsCampgroundFilterEmpty())
            {
                // An active filter gets the solid glyph in the "Red" resource color; both branches
                // use the same large named size.
                var fontSolid = "FontAwesomeSolid";
                fontType.FontFamily = fontSolid;
                fontType.Color = (Color)Application.Current.Resources["Red"];
                fontType.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                var fontRegular = "FontAwesomeRegular";
                fontType.FontFamily = fontRegular;
                fontType.Color = (Color)Application.Current.Resources["Gray"];
                fontType.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            // The icon is assigned on the main thread because it changes a toolbar item.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.FilterToolbarItem.IconImageSource = fontType;
            });

            // Logs the last parent page with the current child page name
            // Example: default_FindRenvedorPage
            var pageNameValue = $"{"default_"}{GetType().Name}";
            // ConfigureAwait(false) means the analytics call below may continue off the main
            // thread; it touches no UI, so that is acceptable.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is logged as an empty string, not null.
            AnalyticsHelper.AddPageLoadEvent(pageNameValue, null, userId ?? string.Empty);
        }

        protected override async void OnAppearing()
        {
            base.Appearing += PageAppearing;

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // The page counts as connected when any Ethernet, cellular or Wi-Fi profile is
            // present; otherwise, for example with Bluetooth only or no profiles, it counts as
            // offline.
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Ethernet) || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular) ||
                Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                _findARenvedorViewPageViewModel.IsConnected = true;
            }
            else
            {
                _findARenvedorViewPageViewModel.IsConnected = false;
            }

            // Copies the app-wide campground filter into the view model on each showing, so
            // changes made on another page appear when the user returns.
            _findARenvedorViewPageViewModel.CampgroundFilter = RenvedorApp.Current.CampgroundFilter;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Unlike the check in OnAppearing, only cellular and Wi-Fi profiles set the connected
            // state here.
            if (e.ConnectionProfiles.Contains(ConnectionProfile.Cellular) ||
                e.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                _findARenvedorViewPageViewModel.IsConnected = true;
            }
            else
            {
                _findARenvedorViewPageViewModel.IsConnected = false;
            }
        }

        private async void CampgroundListing_Campground_Tapped(object sender, EventArgs e)
        {
            // The sender is the tapped item's view model itself; any other sender type makes the
            // handler do nothing.
            var campgroundListingItem = sender as CampgroundListItemViewModel;
            if (campgroundListingItem != null)
            {
                var recentSearchFactory = new RecentSearchFactory();
                var itemToSaveToRecentSearch = recentSearchFactory.Construct(campgroundListingItem);

                // Finds an existing recent search for the same campground by converting its stored
                // CampgroundID to int; FirstOrDefault yields null when none match.
                var recentSearchVM = (await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync()).FirstOrDefault(x => Convert.ToInt32(x.SearchData.CampgroundID) == campgroundListingItem.CampgroundID);

                if (recentSearchVM == null)
                {
                    // A first visit adds a new recent-search entry; a repeat visit only refreshes
                    // the stored entry's SearchText, so the same campground never gets a second
                    // entry.
                    await RenvedorApp.Current.Preferences.AddRecentlySearchItemAsync(itemToSaveToRecentSearch);
                }
                else
                {
                    var recentSearch = await RenvedorApp.Current.Preferences.GetRecentSearchAsync(recentSearchVM.ID);
                    // If the stored entry can no longer be loaded by its ID, nothing is saved, but
                    // navigation still happens.
                    if (recentSearch != null)
                    {
                        recentSearch.SearchText = itemToSaveToRecentSearch.SearchText;
                        await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(recentSearch);
                    }
                }

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    var homePage = new Campground.HomePage(Convert.ToInt32(campgroundListingItem.CampgroundID));
                    // Pushes onto the Detail navigation stack of the app's MainPage, so the home
                    // page opens inside the flyout detail area.
                    var flyoutPage = Application.Current.MainPage as MainPage;
                    await flyoutPage.Detail.Navigation.PushAsync(homePage);
                });
            }
        }

        private void CampgroundListing_BookingClicked(object sender, EventArgs e)
        {
            var imageButton = sender as ImageButton;
            if (imageButton != null)
            {
                // The campground comes from the tapped button's BindingContext; a button without a
                // CampgroundListItemViewModel context does nothing.
                var campground = imageButton.BindingContext as CampgroundListItemViewModel;

                if (campground != null)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // In order to support RTL every card needs to navigate to the next page
                        // using PushModal instead of within a RootFrame
                        // That navigation needs to happen from the FlyoutPage that is Detail
                        var reservePage = new ReservePage(campground.CampgroundID);
                        var flyoutPage = Application.Current.MainPage as FlyoutPage;
                        await flyoutPage.Detail.Navigation.PushModalAsync(reservePage);
                    });
                }
            }
        }

        private void CampgroundCard_NavigateClicked(object sender, EventArgs e)
        {
            // The sender is the boxed campground ID itself, and an ID of 0 is treated as having no
            // campground to map.
            var campgroundId = (int)sender;
            if (campgroundId != 0)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    var mapPage = new MapPage(campgroundId);
                    var flyoutPage = Application.Current.MainPage as FlyoutPage;
                    await flyoutPage.Detail.Navigation.PushAsync(mapPage);
                });
            }
        }

        #region Search Availability
        /// <summary>
        /// Fetches availability lazily for results the user has scrolled to, and records the
        /// furthest index seen so later scrolls can stop once the end has been reached.
        /// </summary>
        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Since there is no search availability, do no work
            if (_findARenvedorViewPageViewModel.SearchAvailabilityFilter.IsCleared)
            {
                return;
            }

            // Acts as a one-shot skip: the first scroll event after the flag is set is ignored and
            // the flag is cleared.
            if (_findARenvedorViewPageViewModel.IsScrollEventDisabled)
            {
                _findARenvedorViewPageViewModel.IsScrollEventDisabled = false;
                return;
            }

            if (_findARenvedorViewPageViewModel.SearchAvailabilityFilter.ValidSearchAvailabilityDates)
            {
                var lastVisibleItemIndex = e.LastVisibleItemIndex;
                // Example: 10 results gives 9. If LastSeenResultItem is already 9, the list was
                // scrolled to the end before and no work is done.
                var zeroBasedSearchResultCount = _findARenvedorViewPageViewModel.CampgroundSearchResults.Count() - 1;
                if (zeroBasedSearchResultCount < 0)
                {
                    return;
                }
                if (_findARenvedorViewPageViewModel.LastSeenResultItem == zeroBasedSearchResultCount)
                {
                    return;
                }
                // Every index from 0 to the last visible one is checked, not just newly visible
                // ones. The HasSearchAvailabilityFinished check keeps finished items from being
                // fetched again.
                for (var i = 0; i <= lastVisibleItemIndex; i++)
                {
                    var campgroundViewModelItem = _findARenvedorViewPageViewModel.CampgroundSearchResults.ElementAtOrDefault(i);
                    if (campgroundViewModelItem != null && !campgroundViewModelItem.HasSearchAvailabilityFinished)
                    {
                        // Captured before dispatch so the async lambda uses this item's ID; each
                        // loop pass declares its own campgroundViewModelItem, so each lambda keeps
                        // its own item.
                        var campgroundId = campgroundViewModelItem.CampgroundID;
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            var campgroundDetail = await _campgroundsBLL.GetCampgroundAsync(campgroundId, true);
                            var campgroundSearchAvailability = SearchAvailabilityFactory.ConstructSearchAvailability(campgroundDetail, _findARenvedorViewPageViewModel.SearchAvailabilityFilter);

                            var reservationsBLL = new ReservationsBLL(_deviceProfile, _contentProfile, _campgroundsBLL);

                            var searchAvailabilityDetailsResult = await reservationsBLL.GetSearchAvailabilityDetailsAsync(campgroundSearchAvailability);
                            // Writes the availability result into the item's view model fields,
                            // which decide the visibility and error checks that follow.
                            SearchAvailabilityFactory.BindSearchAvailabilityDetails(ref campgroundViewModelItem, searchAvailabilityDetailsResult, _findARenvedorViewPageViewModel);
                            if (!campgroundViewModelItem.IsSearchAvailabilityVisible || campgroundViewModelItem.HasSearchAvailabilityErrorMessage)
                            {
                                // IndexOf returns -1 if the item was removed while the fetch was
                                // awaited.
                                int currentIndex = _findARenvedorViewPageViewModel.CampgroundSearchResults.IndexOf(campgroundViewModelItem);
                                // Given that the collection may be changing while this code is running
                                // we double check we're not out of range to avoid a crash
                                // We also double check that the item isn't going to be where we expect
                                // In addition, we double check thee campgroundId is still the same
                                if (currentIndex != -1 && _findARenvedorViewPageViewModel.CampgroundSearchResults.ElementAtOrDefault(currentIndex) != null
                                    && _findARenvedorViewPageViewModel.CampgroundSearchResults.Any() && currentIndex <= zeroBasedSearchResultCount
                                    && currentIndex != zeroBasedSearchResultCount && campgroundViewModelItem.CampgroundID == _findARenvedorViewPageViewModel.CampgroundSearchResults.ElementAtOrDefault(currentIndex).CampgroundID)
                                {
                                    // If it needs to update search availability, then move it to the end of collection
                                    _findARenvedorViewPageViewModel.CampgroundSearchResults.Move(currentIndex, zeroBasedSearchResultCount);
                            }
                            }
                        });
                    }
                }

                // LastSeenResultItem only grows. Example: seen 5 and now visible up to 3 keeps 5;
                // visible up to 7 sets 7.
                _findARenvedorViewPageViewModel.LastSeenResultItem = lastVisibleItemIndex > _findARenvedorViewPageViewModel.LastSeenResultItem
                    ? lastVisibleItemIndex
                    : _findARenvedorViewPageViewModel.LastSeenResultItem;
            }
        }
        #endregion Search Availability
    }
}
