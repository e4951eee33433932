/*
 * Drives a campground search page: it turns search-bar text into auto-suggestions, stored recent
 * searches or ranked campground result lists, and opens the map, filter, availability and
 * campground detail pages. AutoSuggestSearch reads SearchBarText and either fetches suggestions,
 * cancelling any earlier request through the shared _tokenSource, or shows the stored recent
 * searches. Search either re-ranks the already loaded Campgrounds list or calls DoSearch, which
 * hands a multi-location answer to PromptUserToSelectLocation. CurrentContentScreen picks the
 * visible panel, SkipTextEvent makes the next suggestion pass return early after code changes
 * SearchBarText, and most collection updates are posted to the main thread. When the availability
 * filter is set, LoadSAForFirstItemAsync fetches availability for the first result only.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.Models.Objects.SearchAvailability;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views;
using Renvedor.MobileApplicationV3.Views.Campground;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.FindRenvedor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using XCT = Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.Extensions;
using Renvedor.MobileApplicationV3.Models.Objects;
using System.Threading.Tasks.Sources;
using static Xamarin.Essentials.Permissions;
using Renvedor.MobileApplicationV3.Models.Interfaces;
using Plugin.FirebaseCrashlytics;
using Rg.Plugins.Popup.Extensions;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    /// <summary>
    /// Implements IHasCollectionViewModel so a page can hand itself in through View; ScrollToItem
    /// reaches the list through View.CollectionView, so View must be set before any scroll is
    /// requested.
    /// </summary>
    public class FindRenvedorPageViewModel : BaseViewModel, IHasCollectionViewModel
    {       
        /// <summary>
        /// Map centre that MapClicked uses when MapPosition still has both coordinates at zero.
        /// </summary>
        public Position DefaultMapLocation = new Position(39.833333, -98.583333, 0);

        /// <summary>
        /// Starts at 1; Search and ClearSearchBar set it back to 0. The setter raises a change only
        /// when the value differs.
        /// </summary>
        private int _lastSeenResultItem = 1;        
        private string _searchBarText = "";
        /// <summary>
        /// Source for the auto-suggest request in flight. AutoSuggestSearch cancels the previous
        /// one before starting a new request, and Search cancels it when a full search starts.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Holds the token of the latest source; GetAutoSuggest receives the token directly from
        /// its own source rather than reading this field.
        /// </summary>
        private CancellationToken _token;
        
        /// <summary>
        /// Backing value for SearchPosition, which raises a change only when a different value is
        /// assigned.
        /// </summary>
        private int _searchPosition = 2;        
        
        /// <summary>
        /// Order matters here: the collections and the empty Campgrounds list are created before
        /// CampgroundFilter is assigned, because that setter runs ApplyCampgroundFilter. With
        /// Campgrounds still empty, ApplyCampgroundFilter returns before it touches
        /// CampgroundFilterBLL, which is only created at the end of the constructor.
        /// </summary>
        public FindRenvedorPageViewModel()
        {
            SearchAvailabilityFilter = new SearchAvailabilityFilterViewModel();

            SearchAvailabilityTappedCommand = new XCT.AsyncCommand(SearchAvailabilityTapped);
            FilterClickedCommand = new XCT.AsyncCommand(FilterClicked);
            MapClickedCommand = new XCT.AsyncCommand(MapClicked);
            SearchBarCommand = new Command(SearchBarClicked);
            // The two clear commands can only run while their busy flag is false; the flag setters
            // call RaiseCanExecuteChanged so bound controls re-query this predicate.
            ClearRecentSearchesCommand = new XCT.AsyncCommand(ClearRecentSearches, x => !IsClearingRecentSearchesBusy);
            ClearSearchBarCommand = new XCT.AsyncCommand(ClearSearchBar, x => !IsClearingSearchBarBusy);
            AutoSuggestItemCommand = new XCT.AsyncCommand<FindARenvedorListItemViewModel>(x => AutoSuggestItemTapped(x));
            RecentSearchItemTappedCommand = new XCT.AsyncCommand<int>(x => RecentlySearchedItemTapped(x));
            SearchCommand = new XCT.AsyncCommand(Search);
            AutoSuggestSearchCommand = new XCT.AsyncCommand(AutoSuggestSearch);

            // The collections start empty instead of null because the visibility properties read
            // their Count directly.
            RecentSearches = new ObservableCollection<FindARenvedorListItemViewModel>();
            CampgroundSearchResults = new ObservableCollection<CampgroundListItemViewModel>();
            AutoSuggestionListView = new ObservableCollection<FindARenvedorListItemViewModel>();
            Campgrounds = new List<Campground>();

            // Assigning through the property instead of the field runs the setter, so a non-null
            // filter already held by the app is stored and notified here.
            CampgroundFilter = RenvedorApp.Current.CampgroundFilter;
            // Gives the first AutoSuggestSearch call an existing source to cancel;
            // AutoSuggestSearch replaces it with a fresh one per request.
            _tokenSource = new CancellationTokenSource();

            // One content profile is read at construction and shared by CampgroundsBLL here and by
            // ReservationsBLL in LoadSAForFirstItemAsync.
            ContentProfile = RenvedorApp.Current.GetContentProfile();
            CampgroundsBLL = new CampgroundsBLL(ContentProfile);
      
            CampgroundFilterBLL = new CampgroundFilterBLL();
        }

        /// <summary>
        /// Set by the page. ScrollToItem casts its CollectionView to ItemsView to read the item
        /// source and to scroll.
        /// </summary>
        public IHasCollectionView View { get; set; }

        /// <summary>
        /// Runs on the main thread and does nothing while another scroll is in progress or when
        /// there are no results. It also gives up when the index lies past the results and past the
        /// item source. Example: with 5 results shown and index 7, ElementAtOrDefault(7) is null
        /// and the item source holds 5 items, 5 &lt; 7, so no scroll happens. Every caller in this
        /// class passes 0, which scrolls whenever any result exists.
        /// </summary>
        public void ScrollToItem(int index)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {                
                if (IsScrollBusy)
                    return;
                else if (!CampgroundSearchResults.Any()
                    || (CampgroundSearchResults.ElementAtOrDefault(index) == null
                    && ((ItemsView)View.CollectionView).ItemsSource.Cast<object>().Count() < index))
                    return;

                // IsScrollBusy blocks re-entry, and IsScrollEventDisabled tells any code that
                // reads it that the coming scroll was started here, not by the user.
                IsScrollBusy = true;
                IsScrollEventDisabled = true;
                
                ((ItemsView)View.CollectionView).ScrollTo(index, -1, ScrollToPosition.MakeVisible, true);

                // After a scroll, every result is marked as not having finished its availability
                // lookup; LoadSAForFirstItemAsync sets the flag back to true, but only on the
                // first item.
                foreach(var result in CampgroundSearchResults)
                {
                    result.HasSearchAvailabilityFinished = false;
                }

                IsScrollEventDisabled = false;
                IsScrollBusy = false;
            });
        }

        /// <summary>
        /// Position marker for the result list, reset to 0 when a new search starts or the search
        /// bar is cleared.
        /// </summary>
        public int LastSeenResultItem
        {
            get { return _lastSeenResultItem; }
            set
            {
                if (value != _lastSeenResultItem)
                {
                    _lastSeenResultItem = value;
                    OnPropertyChanged(nameof(LastSeenResultItem));
                }
            }
        }

        /// <summary>
        /// Plain property with no change notification; it is true only while ScrollToItem is
        /// issuing its ScrollTo call.
        /// </summary>
        public bool IsScrollEventDisabled { get; set; }

        public XCT.IAsyncCommand FilterClickedCommand { get; }     
        public XCT.IAsyncCommand MapClickedCommand { get; }

        public XCT.IAsyncCommand ClearRecentSearchesCommand { get; }
        public XCT.IAsyncCommand ClearSearchBarCommand { get; }

        public XCT.IAsyncCommand<FindARenvedorListItemViewModel> AutoSuggestItemCommand { get; }
        public XCT.IAsyncCommand<int> RecentSearchItemTappedCommand { get; }
             

        public ICommand SearchBarCommand { get; }       
        public XCT.IAsyncCommand SearchCommand { get; }       
        public XCT.IAsyncCommand AutoSuggestSearchCommand { get; }

        public XCT.IAsyncCommand<CampgroundListItemViewModel> CampgroundClickedCommand { get; }

        public XCT.IAsyncCommand SearchAvailabilityTappedCommand { get; }
        /// <summary>
        /// A single instance, created in the constructor and never replaced. It is shared with
        /// SearchAvailabilityPage, with the list-item factory in DoSearch and with
        /// LoadSAForFirstItemAsync, and its IsCleared flag decides whether availability is fetched
        /// after each search.
        /// </summary>
        public SearchAvailabilityFilterViewModel SearchAvailabilityFilter { get; }        

        /// <summary>
        /// Exposed for binding; nothing in this class assigns or reads it.
        /// </summary>
        public ObservableCollection<CampgroundListItemViewModel> SearchAvailabilityCollection { get; set; }

        /// <summary>
        /// A public field rather than a property, because FilterCampgrounds takes it by ref and may
        /// replace the list. Search treats an empty list as having no results, and the filter
        /// methods return early when it is empty.
        /// </summary>
        public List<Campground> Campgrounds;
        public TypeAssistant TypeAssistant;
        public CampgroundFilterBLL CampgroundFilterBLL;
        public CampgroundsBLL CampgroundsBLL;
        /// <summary>
        /// Set when a location, an auto-suggestion or a recent search with coordinates is chosen.
        /// MapClicked treats a position with both coordinates at zero as unset.
        /// </summary>
        public Position MapPosition;
        public DeviceProfile DeviceProfile { get; set; }
        private ContentProfile ContentProfile;        
        
        /// <summary>
        /// Guard flag that keeps ScrollToItem from starting a second scroll while one is already
        /// running.
        /// </summary>
        public bool IsScrollBusy;

        /// <summary>
        /// Loads the saved availability filter from preferences and copies it into the shared
        /// SearchAvailabilityFilter. It then moves the calendar selection relative to today and
        /// pushes SearchAvailabilityPage onto the flyout detail stack. The page is pushed even when
        /// nothing is saved, and then the filter keeps its current values.
        /// </summary>
        private async Task SearchAvailabilityTapped()
        {
            var preferencesBLL = new PreferencesBLL(RenvedorApp.Current.GetContentProfile());
            var filter = await preferencesBLL.GetSearchAvailabiltyFilter();

            if (filter != null)
            {
                SearchAvailabilityFilter.Calendar.SelectedStartDate = filter.StartDate;
                SearchAvailabilityFilter.Calendar.SelectedEndDate = filter.EndDate;

                SearchAvailabilityFilter.AdultsCount = filter.Adults;
                SearchAvailabilityFilter.ChildrenCount = filter.Children.Count;
                // The view model holds equipment length as text, so the saved number is converted
                // to a string.
                SearchAvailabilityFilter.EquipmentLength = Convert.ToString(filter.EquipmentLength);
                SearchAvailabilityFilter.EquipmentType = filter.EquipmentType;
                SearchAvailabilityFilter.HasCabinLodging = filter.HasCabinLodgingSites;
                SearchAvailabilityFilter.HasRvSites = filter.HasRvSites;
                SearchAvailabilityFilter.HasTentSite = filter.HasTentSites;

                SearchAvailabilityFilter.HasPets = filter.HasPet;
                SearchAvailabilityFilter.HasSlideouts = filter.HasSlideOuts;

                // When both saved dates are before today, the selection is dropped and the
                // calendar opens on today. Example: with today 10 June and a saved stay of 1–5
                // June, both dates are cleared.
                if ((filter.StartDate < DateTime.Now.Date) && (filter.EndDate < DateTime.Now.Date))
                {                  
                    
                    SearchAvailabilityFilter.Calendar.SelectedStartDate = null;
                    SearchAvailabilityFilter.Calendar.SelectedEndDate = null;
                    SearchAvailabilityFilter.Calendar.ShownDateTime = DateTime.Now.Date;                    
                }
                else if (filter.StartDate < DateTime.Now.Date)
                {
                    // When only the start is in the past, the start moves to today and the end is
                    // kept. Example: with today 10 June and a saved stay of 8–16 June, the start
                    // becomes 10 June. The offset is (16 − 10) / 2 = 3 days, added to the saved
                    // start of 8 June, so the calendar shows 11 June.
                    SearchAvailabilityFilter.Calendar.SelectedStartDate = DateTime.Now.Date;
                    SearchAvailabilityFilter.Calendar.SelectedEndDate = filter.EndDate;

                    var ShownDateTime = filter.EndDate.Subtract(DateTime.Now.Date).Days / 2;
                    SearchAvailabilityFilter.Calendar.ShownDateTime = filter.StartDate.AddDays(ShownDateTime);
                }
                else
                {
                    SearchAvailabilityFilter.Calendar.SelectedStartDate = filter.StartDate;
                    SearchAvailabilityFilter.Calendar.SelectedEndDate = filter.EndDate;


                    // When both dates are today or later, the calendar shows the midpoint of the
                    // stay, using integer days. Example: 20–25 June gives 5 / 2 = 2, so it shows
                    // 22 June.
                    var ShownDateTime = filter.EndDate.Subtract(filter.StartDate).Days / 2;
                    SearchAvailabilityFilter.Calendar.ShownDateTime = filter.StartDate.AddDays(ShownDateTime);
                }


                // Children are rebuilt as a new ObservableCollection rather than edited in place;
                // when the saved list is empty, the existing Children collection is left alone.
                if (filter.Children != null && filter.Children?.Any() == true)
                {
                    var children = SearchAvailabilityFactory.ConvertChildToViewModel(filter.Children);
                    SearchAvailabilityFilter.Children = new ObservableCollection<ChildrenViewModel>(children);

                    SearchAvailabilityFilter.ChildrenCount = filter.Children.Count;
                }
            }               

            // Assumes MainPage is a FlyoutPage; the filter instance itself is passed to the page,
            // so edits made there are seen here.
            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SearchAvailabilityPage(SearchAvailabilityFilter));
        }

        private CampgroundFilter _campgroundFilter;
        /// <summary>
        /// A non-null value that differs by != is stored, applied and notified. Clearing to null
        /// when a filter exists first resets every match flag through ClearCampgroundFilter and
        /// then stores null. Assigning null over null, or the same value again, does nothing, so
        /// changing a filter object's contents and reassigning it does not re-filter.
        /// </summary>
        public CampgroundFilter CampgroundFilter
        {
            get
            {
                return _campgroundFilter;
            }

            set
            {
                if (value != null)
                {
                    if (_campgroundFilter != value)
                    {
                        _campgroundFilter = value;
                        ApplyCampgroundFilter();

                        OnPropertyChanged(nameof(CampgroundFilter));
                    }
                }
                else if (_campgroundFilter != null)
                {
                    ClearCampgroundFilter();

                    _campgroundFilter = value;                   

                    OnPropertyChanged(nameof(CampgroundFilter));
                }
            }
        }

        private bool _isConnected;
        /// <summary>
        /// Always notifies, even for an unchanged value, and also notifies ResultsErrorLabel
        /// because that label's text depends on this flag.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
                OnPropertyChanged(nameof(ResultsErrorLabel));
            }
        }

        /// <summary>
        /// Only the CurrentContentScreen setter raises a change for this property, so adding or
        /// removing recent searches alone does not refresh it.
        /// </summary>
        public bool IsRecentSearchLabelVisible => CurrentContentScreen == FindARenvedorScreen.RecentlySearched 
            && RecentSearches.Count > 0;

        private bool _isResultsErrorVisible;
        /// <summary>
        /// Also notifies ResultsErrorLabel so the message and its visibility refresh together.
        /// </summary>
        public bool IsResultsErrorVisible
        {
            get
            {
                return _isResultsErrorVisible;
            }
            set
            {
                if (value != _isResultsErrorVisible) {
                    _isResultsErrorVisible = value;
                    OnPropertyChanged(nameof(IsResultsErrorVisible));
                    OnPropertyChanged(nameof(ResultsErrorLabel));
                }
            }
        }        
        /// <summary>
        /// Chooses between the offline message and the no-results message from connectivity alone;
        /// whether it is shown is decided by IsResultsErrorVisible.
        /// </summary>
        public string ResultsErrorLabel
        {
            get
            {
                if (!IsConnected)
                    return AppResources.FindARenvedor_No_Campgrounds_No_Internet_Connection_Message;

                return AppResources._no_campgrounds_found;
            }
        }

        /// <summary>
        /// Always notifies. Elsewhere in this class, code sets SkipTextEvent to true before
        /// assigning this from code, so the next AutoSuggestSearch call returns early instead of
        /// fetching suggestions for that text.
        /// </summary>
        public string SearchBarText
        {
            get { return _searchBarText; }
            set
            {
                _searchBarText = value;
                OnPropertyChanged(nameof(SearchBarText));     
            }
        }

        /// <summary>
        /// The setter re-evaluates ClearSearchBarCommand's can-execute predicate whenever the flag
        /// changes.
        /// </summary>
        public bool IsClearingSearchBarBusy
        {
            get
            {
                return _isIsClearingSearchBarBusy;
            }
            set
            {
                if (_isIsClearingSearchBarBusy != value)
                {
                    _isIsClearingSearchBarBusy = value;
                    ClearSearchBarCommand.RaiseCanExecuteChanged();
                }
            }
        } bool _isIsClearingSearchBarBusy;

        private ObservableCollection<FindARenvedorListItemViewModel> _recentSearches;
        /// <summary>
        /// Replacing the collection notifies bindings, but most callers Clear and Add in place, and
        /// that does not refresh IsRecentSearchVisible or IsRecentSearchLabelVisible until
        /// CurrentContentScreen is assigned.
        /// </summary>
        public ObservableCollection<FindARenvedorListItemViewModel> RecentSearches { get {
                return _recentSearches;
            }
            set
            {
                _recentSearches = value;
                OnPropertyChanged(nameof(RecentSearches));
            }
        }
        
        private ObservableCollection<CampgroundListItemViewModel> _campgroundSearchResults;
        /// <summary>
        /// The filter methods replace this collection through the setter, while the search paths
        /// clear it and add items in place; bindings see both, but IsCampgroundSearchResultsVisible
        /// only refreshes on a screen change.
        /// </summary>
        public ObservableCollection<CampgroundListItemViewModel> CampgroundSearchResults { 
            get {
                return _campgroundSearchResults;
            }
            set
            {
                _campgroundSearchResults = value;
                OnPropertyChanged(nameof(CampgroundSearchResults));
            }
        }
        
        private ObservableCollection<FindARenvedorListItemViewModel> _autoSuggestionListItems;
        public ObservableCollection<FindARenvedorListItemViewModel> AutoSuggestionListView
        {
            get
            {
                return _autoSuggestionListItems;
            }
            set
            {
                _autoSuggestionListItems = value;
                OnPropertyChanged(nameof(AutoSuggestionListView));
            }
        }

        /// <summary>
        /// Every computed visibility property is notified from this setter and nowhere else, so
        /// code that changes a collection assigns a screen afterwards to refresh visibility. It
        /// raises CurrentScreen, the integer form of this value, for bindings.
        /// </summary>
        private FindARenvedorScreen _currentContentScreen;
        public FindARenvedorScreen CurrentContentScreen
        {
            get { return _currentContentScreen; }
            set
            {
                _currentContentScreen = value;
                OnPropertyChanged(nameof(CurrentScreen));
                OnPropertyChanged(nameof(IsSearchAvailabilityButtonVisible));
                OnPropertyChanged(nameof(IsAutoSuggestVisible));
                OnPropertyChanged(nameof(IsRecentSearchVisible));
                OnPropertyChanged(nameof(IsCampgroundSearchResultsVisible));

                OnPropertyChanged(nameof(IsSearchAvailabilityResultsVisible));

                OnPropertyChanged(nameof(IsRecentSearchLabelVisible));
            }
        }

        /// <summary>
        /// The availability button only shows on the campground results screen.
        /// </summary>
        public bool IsSearchAvailabilityButtonVisible
        {
            get
            {
                return CurrentContentScreen == FindARenvedorScreen.CampgroundResults;
            }
        }

        public int SearchPosition
        {
            get
            {
                return _searchPosition;
            }
            set
            {
                if(value != _searchPosition)
                {
                    _searchPosition = value;
                    OnPropertyChanged(nameof(SearchPosition));
                }
            }
        }

        /// <summary>
        /// Compares the integer forms through CurrentScreen; suggestions show only when there are
        /// some and the screen is AutoSuggest.
        /// </summary>
        public bool IsAutoSuggestVisible =>
            AutoSuggestionListView.Count > 0 && CurrentScreen == Convert.ToInt32(FindARenvedorScreen.AutoSuggest);

        public bool IsRecentSearchVisible =>
            RecentSearches.Count > 0 && CurrentScreen == Convert.ToInt32(FindARenvedorScreen.RecentlySearched);
        
        /// <summary>
        /// The results list is hidden on an empty result set; the error label covers that case
        /// through IsResultsErrorVisible.
        /// </summary>
        public bool IsCampgroundSearchResultsVisible =>
            CampgroundSearchResults.Count > 0 && CurrentScreen == Convert.ToInt32(FindARenvedorScreen.CampgroundResults);

        /// <summary>
        /// Unlike the other panels, this one has no count condition.
        /// </summary>
        public bool IsSearchAvailabilityResultsVisible => 
            CurrentScreen == Convert.ToInt32(FindARenvedorScreen.SearchAvailability);

        /// <summary>
        /// Integer view of the enum for bindings. Example: CampgroundResults gives 3.
        /// </summary>
        public int CurrentScreen { get { return Convert.ToInt32(CurrentContentScreen); } }
                       
        /// <summary>
        /// Explicit values, because CurrentScreen exposes them as integers; renumbering changes
        /// what bindings on CurrentScreen receive.
        /// </summary>
        public enum FindARenvedorScreen
        {   
            Background = 0,
            RecentlySearched = 1,
            AutoSuggest = 2,
            CampgroundResults = 3,
            SearchAvailability = 4
        }

        /// <summary>
        /// Marks every loaded campground as a match. When results are shown, it copies that flag
        /// onto each displayed item whose CampgroundID is in Campgrounds, then reorders the results
        /// by reference distance and then current-location distance and replaces the collection.
        /// Displayed items whose ID is not in Campgrounds keep their previous flag.
        /// </summary>
        private void ClearCampgroundFilter()
        {
            if (CampgroundSearchResults == null || CampgroundSearchResults.Count == 0)
            {
                foreach (var campground in Campgrounds)
                {
                    campground.IsFilterMatch = true;
                }
            }
            else
            {
                foreach (var campground in Campgrounds)
                {
                    campground.IsFilterMatch = true;
                }

                // ToDictionary throws on a repeated CampgroundID, so Campgrounds must hold each ID
                // once.
                var matchingCampgroundsMap = Campgrounds.ToDictionary(x => x.CampgroundID, x => x.IsFilterMatch);
                foreach (var campground in CampgroundSearchResults)
                {
                    if (matchingCampgroundsMap.ContainsKey(campground.CampgroundID))
                    {
                        campground.IsFilterMatch = matchingCampgroundsMap[campground.CampgroundID];
                    }
                }

                // With filtering cleared, the order uses distance only: first from the reference
                // location, then from the current location to break ties.
                var newCampgroundItemsToDisplay =
                    CampgroundSearchResults
                        .OrderBy(c => c.DistanceFromReferenceLocation)
                        .ThenBy(c => c.DistanceFromCurrentLocation)                       
                        .ToList();

                CampgroundSearchResults = new ObservableCollection<CampgroundListItemViewModel>(newCampgroundItemsToDisplay);
            }
        }

        /// <summary>
        /// Does nothing when Campgrounds is null or empty. Otherwise FilterCampgrounds sets the
        /// match flags, and may replace the list through ref, before they are copied onto displayed
        /// items by ID. The results are then sorted matches first, each group nearest first.
        /// Example: A (match, 5), B (no match, 1), C (match, 2) becomes C, A, B. The new collection
        /// is posted to the main thread, so it appears after this method returns.
        /// </summary>
        public void ApplyCampgroundFilter()
        {
            if (Campgrounds != null && Campgrounds.Count > 0)
            {
                CampgroundFilterBLL.FilterCampgrounds(ref Campgrounds, CampgroundFilter);
                
                // Same unique-ID rule as in ClearCampgroundFilter: a repeated CampgroundID makes
                // ToDictionary throw.
                var matchingCampgroundsMap = Campgrounds.ToDictionary(x => x.CampgroundID, x => x.IsFilterMatch);
                foreach (var campground in CampgroundSearchResults)
                {
                    if (matchingCampgroundsMap.ContainsKey(campground.CampgroundID))
                    {
                        campground.IsFilterMatch = matchingCampgroundsMap[campground.CampgroundID];
                    }
                }

                var results =
                    CampgroundSearchResults
                        .OrderByDescending(c => c.IsFilterMatch.HasValue && c.IsFilterMatch.Value)                        
                        .ThenBy(c => c.DistanceFromReferenceLocation).ToList();

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CampgroundSearchResults = new ObservableCollection<CampgroundListItemViewModel>(results);

                });
            }
        }

        /// <summary>
        /// The setter re-evaluates ClearRecentSearchesCommand's can-execute predicate whenever the
        /// flag changes.
        /// </summary>
        public bool IsClearingRecentSearchesBusy
        {
            get
            {
                return _isClearingRecentSearchesBusy;
            }
            set
            {
                if (value != _isClearingRecentSearchesBusy)
                {
                    _isClearingRecentSearchesBusy = value;
                    ClearRecentSearchesCommand.RaiseCanExecuteChanged();
                }
            }
        } bool _isClearingRecentSearchesBusy;

        /// <summary>
        /// Deletes the stored searches before touching the displayed list, so if the delete throws,
        /// the list on screen stays as it was. After clearing it shows a short alert and falls back
        /// to the Background screen.
        /// </summary>
        private async Task ClearRecentSearches()
        {
            await RenvedorApp.Current.Preferences.DeleteAllRecentSearchesAsync();
            RecentSearches.Clear();            
            RenvedorApp.Current.MessageManager.ShortAlert(AppResources.FindARenvedor_Recent_Search_Cleared);
            CurrentContentScreen = FindARenvedorScreen.Background;
        }

        /// <summary>
        /// MapPosition is used when either coordinate is non-zero. Example: (0, 12.5) is used, and
        /// (0, 0) falls back to DefaultMapLocation.
        /// </summary>
        private async Task MapClicked()
        {
            if (MapPosition != null && (MapPosition.Latitude != 0 || MapPosition.Longitude != 0))
            {
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new MapPage(MapPosition));
            }
            else
            {
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new MapPage(DefaultMapLocation));
            }
        }

        /// <summary>
        /// Opens the filter page on the flyout detail stack; filter changes reach this view model
        /// through the CampgroundFilter setter.
        /// </summary>
        private async Task FilterClicked()
        {
            await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new FilterPage());
        }


        /// <summary>
        /// Called by DoSearch when the text matches more than one location. It hides the loading
        /// page and pushes a popup listing the locations, and it returns before the user chooses.
        /// Tapping a location ranks that location's campgrounds, shows them, records the search and
        /// closes the popup. Closing the popup goes back to the AutoSuggest screen.
        /// </summary>
        private void PromptUserToSelectLocation(string searchText, List<SearchLocation> searchLocations)
        {
            var campgroundViewModelFactory = new CampgroundListItemViewModelFactory();

            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            // The factory and photo width are computed once here, and the tap handler captures
            // them.
            var photoRequestMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile);

            MainThread.BeginInvokeOnMainThread(() => {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
            });


            var locationPopup = new FindRenvedorLocationPopup(searchLocations);

            // The tapped item arrives as the TappedEventArgs parameter; anything that is not a
            // FindARenvedorListItemViewModel is ignored and the popup stays open.
            locationPopup.OnLocationTapped += async (sender1, sender2) => {
                var tappedEventArgs = (TappedEventArgs)sender2;
                var location = tappedEventArgs.Parameter as FindARenvedorListItemViewModel;

                if (location == null)
                    return;

                var distanceType = await RenvedorApp.Current.Preferences.DistanceType();

                var matchingLocationPosition = new Position(Convert.ToDouble(location.SearchData.Latitude), Convert.ToDouble(location.SearchData.Longitude));
                MapPosition = matchingLocationPosition;
                
                var recentSearchFactory = new RecentSearchFactory();
                
                // The tapped entry is matched back to searchLocations by its Location text, and
                // the first match's campgrounds are used, so the popup items must come from that
                // same list.
                var matchingCampgrounds = searchLocations.FirstOrDefault(x => x.Location == location.SearchData.Location).Campgrounds;
                // The position and distance unit are applied to these campgrounds before filtering
                // and ordering, because the order below depends on DistanceFromReferenceLocation.
                CampgroundsBLL.PopulateNearbyReferenceStatus(ref matchingCampgrounds, matchingLocationPosition, distanceType, true);
                
                CampgroundFilterBLL.FilterCampgrounds(ref matchingCampgrounds, CampgroundFilter);
                // Matches come first, and each group is ordered nearest to the chosen location
                // first.
                matchingCampgrounds = matchingCampgrounds
                    .OrderByDescending(c => c.IsFilterMatch.HasValue && c.IsFilterMatch.Value)
                    .ThenBy(c => c.DistanceFromReferenceLocation).ToList();

                var campgroundListItemViewModels = campgroundViewModelFactory.ConstructCampgroundListItemViewModels(matchingCampgrounds, photoRequestMaxWidth, distanceType, true);


                // UI changes are batched on the main thread. SkipTextEvent is set before the text
                // is written so the new text does not start a suggestion pass, and the screen is
                // set last so the visibility properties see the filled list.
                MainThread.BeginInvokeOnMainThread(() => {
                    AutoSuggestionListView.Clear();
                    CampgroundSearchResults.Clear();

                    foreach (var foundListing in campgroundListItemViewModels)
                    {
                        CampgroundSearchResults.Add(foundListing);
                    }

                    
                    SkipTextEvent = true;
                    SearchBarText = location.SearchData.Location;
                    if (!SearchAvailabilityFilter.IsCleared)
                    {
                        LoadSAForFirstItemAsync();                        
                    }

                    ScrollToItem(0);

                    CurrentContentScreen = FindARenvedorScreen.CampgroundResults;
                });

                // Records the chosen location as a recent search, merging with stored entries.
                // Stored text is compared with the typed text ignoring case, and stored Location
                // with the chosen location exactly.
                var newRecentSearchItem = recentSearchFactory.Construct(location);
                var recentSearches = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();

                var existingRecentSearchSearchText = recentSearches
                                                         .Where(x => x.SearchData.SearchText.Equals(searchText, StringComparison.OrdinalIgnoreCase))
                                                         .FirstOrDefault();

                var existingRecentSearchLocation = recentSearches
                                                         .Where(x => x.SearchData.Location == location.SearchData.Location)
                                                         .FirstOrDefault();

                // Four cases. If neither matches, a new entry is added. If only one matches, the
                // new entry takes that entry's ID and overwrites it. If both match, both are
                // deleted, the new entry is added and both are removed from the displayed list.
                // Example: typing "pine" and choosing a location already stored under another text
                // overwrites that stored entry.
                if (existingRecentSearchSearchText == null && existingRecentSearchLocation == null)
                {
                    await RenvedorApp.Current.Preferences.AddRecentlySearchItemAsync(newRecentSearchItem);
                }
                else if (existingRecentSearchSearchText != null && existingRecentSearchLocation == null)
                {
                    newRecentSearchItem.ID = existingRecentSearchSearchText.ID;
                    await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(newRecentSearchItem);
                }
                else if (existingRecentSearchSearchText == null && existingRecentSearchLocation != null)
                {
                    newRecentSearchItem.ID = existingRecentSearchLocation.ID;
                    await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(newRecentSearchItem);
                }
                else
                {
                    await RenvedorApp.Current.Preferences.DeleteRecentlySearchedAsync(existingRecentSearchSearchText.ID);
                    await RenvedorApp.Current.Preferences.DeleteRecentlySearchedAsync(existingRecentSearchLocation.ID);
                    await RenvedorApp.Current.Preferences.AddRecentlySearchItemAsync(newRecentSearchItem);

                    MainThread.BeginInvokeOnMainThread(() => {
                        RecentSearches.Remove(existingRecentSearchLocation);
                        RecentSearches.Remove(existingRecentSearchSearchText);
                    });
                }

                // The popup closes only after the recent-search storage has been updated.
                MainThread.BeginInvokeOnMainThread(async () =>
                    await (Application.Current.MainPage as MainPage).Detail.Navigation.PopPopupAsync(true));
            };

            // Closing without a choice returns to the suggestion list.
            locationPopup.OnCloseTapped += (s, r) => MainThread.BeginInvokeOnMainThread(async () => {
                await (Application.Current.MainPage as MainPage).Detail.Navigation.PopPopupAsync(true);
                CurrentContentScreen = FindARenvedorScreen.AutoSuggest;
            });

            // Posted to the main thread, so the popup appears after this method has returned.
            MainThread.BeginInvokeOnMainThread(async () => await (Application.Current.MainPage as MainPage).Detail.Navigation.PushPopupAsync(locationPopup, true));            
        }
        
        /// <summary>
        /// Runs a full search for the text. It shows the loading page, queries SearchBLL and
        /// branches on the answer's shape: several locations, one location, campgrounds with no
        /// location list, or nothing. Matches are ranked, the search is recorded in recent searches
        /// and the results list is filled. Search and RecentlySearchedItemTapped set the screen
        /// after this returns. A null answer only shows an alert.
        /// </summary>
        private async Task DoSearch(string searchText = null)
        {
            // Null or blank text becomes empty and any other text is trimmed. Example: "  lake "
            // is sent as "lake".
            if (string.IsNullOrWhiteSpace(searchText))
                searchText = string.Empty;
            else
                searchText = searchText.Trim();
            
            // The error label is hidden while loading so an earlier failure does not show during
            // the new search.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
                IsResultsErrorVisible = false;
            });
            
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            var photoRequestMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile);

            var matchingCampgrounds = new List<CampgroundListItemViewModel>();
            var distanceType = await RenvedorApp.Current.Preferences.DistanceType();

            var campgroundViewModelFactory = new CampgroundListItemViewModelFactory();
            var searchBLL = new SearchBLL(deviceProfile, contentProfile);
            // The loading page is hidden as soon as the answer arrives, whatever its shape.
            var searchResult = await searchBLL.GetSearchResults(searchText);
           
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
            });

            if (searchResult != null)
            {
                var recentSearches = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();

                // Base recent-search entry typed as "Location"; the branches below add its
                // location, count and coordinates.
                var newRecentSearch = new FindARenvedorListItemViewModel()
                {
                    SearchData = new RecentSearchData()
                    {
                        SearchText = searchText,
                        SearchType = "Location"
                    }
                };

                //when user searches on the location, e.g. "Orlando" which returns more than one matching location
                if (searchResult.SearchLocationList?.Count > 1)
                {
                    // The popup takes over from here and records the recent search itself, so
                    // nothing is stored or shown in this method.
                    PromptUserToSelectLocation(searchText, searchResult.SearchLocationList);
                    return;
                }
                else if (searchResult.SearchLocationList?.Count == 1)
                {
                    // FilterCampgrounds takes the list by ref and may replace it, which is why it
                    // is held in a local.
                    var campgrounds = searchResult.SearchLocationList[0].Campgrounds;
                    CampgroundFilterBLL.FilterCampgrounds(ref campgrounds, CampgroundFilter);
                    
                    // If the filter removes all the campgrounds in the result, we show all because the user might not
                    // understand why the search returns no results so the results are artificially inflated with
                    // distant results
                    if (campgrounds.Count == 0)
                    {
                        campgrounds = searchResult.Campgrounds;
                        // The fallback list is written back into the location so that
                        // NearbyLocations below counts the campgrounds actually shown.
                        searchResult.SearchLocationList[0].Campgrounds = campgrounds;
                    }

                    matchingCampgrounds = campgroundViewModelFactory.ConstructCampgroundListItemViewModels(campgrounds, photoRequestMaxWidth, distanceType, false, SearchAvailabilityFilter);

                    newRecentSearch.SearchData.Location = searchText;
                    // RecentlySearchedItemTapped later caps its nearby results at this count when
                    // the entry is tapped again.
                    newRecentSearch.SearchData.NearbyLocations = searchResult.SearchLocationList[0].Campgrounds.Count;
                    // Storing coordinates makes a later tap on this recent entry load campgrounds
                    // by position instead of repeating the text search.
                    newRecentSearch.SearchData.Latitude = Convert.ToString(searchResult.SearchLocationList[0].Latitude);
                    newRecentSearch.SearchData.Longitude = Convert.ToString(searchResult.SearchLocationList[0].Longitude);
                    MapPosition = new Position(searchResult.SearchLocationList[0].Latitude, searchResult.SearchLocationList[0].Longitude);
                }
                else if (searchResult.SearchLocationList == null && searchResult.Campgrounds?.Count > 0)
                {
                    // This branch needs SearchLocationList to be null; the stored entry gets no
                    // coordinates, so tapping it later reruns DoSearch with its text.
                    var campgrounds = searchResult.Campgrounds;
                    CampgroundFilterBLL.FilterCampgrounds(ref campgrounds, CampgroundFilter);

                    matchingCampgrounds = campgroundViewModelFactory.ConstructCampgroundListItemViewModels(campgrounds, photoRequestMaxWidth, distanceType, false, SearchAvailabilityFilter);

                    newRecentSearch.SearchData.Location = searchText;
                    newRecentSearch.SearchData.NearbyLocations = searchResult.Campgrounds.Count;
                }
                else
                {
                    // Covers an answer with no campgrounds. It also covers a non-null but empty
                    // SearchLocationList, because such a list fails all three conditions above.
                    // The results are cleared and the error shown on the results screen.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        CampgroundSearchResults.Clear();
                        IsResultsErrorVisible = true;
                        CurrentContentScreen = FindARenvedorScreen.CampgroundResults;
                    });

                    // LoadSAForFirstItemAsync returns early once the result list is empty, so this
                    // call has no visible effect after the clear above.
                    if (!SearchAvailabilityFilter.IsCleared)
                    {                        
                        LoadSAForFirstItemAsync();                        
                    }


                    return;
                }

                // Matches first, each group nearest to the search reference first.
                matchingCampgrounds = matchingCampgrounds.OrderByDescending(c => c.IsFilterMatch.HasValue && c.IsFilterMatch.Value)
                    .ThenBy(c => c.DistanceFromReferenceLocation)
                    .ToList();

                var recentSearchFactory = new RecentSearchFactory();
                RecentSearch newRecentSearchItem;
                // A single match is stored as that campground, and searchText becomes its name so
                // the duplicate check below compares against the name.
                if (matchingCampgrounds.Count == 1)
                {
                    newRecentSearchItem = recentSearchFactory.Construct(matchingCampgrounds[0]);
                    searchText = matchingCampgrounds[0].Name;
                }                    
                else
                    newRecentSearchItem = recentSearchFactory.Construct(newRecentSearch);


                // Looks for an existing entry first by text, ignoring case and spaces around the
                // typed text, and then by exact Location. Example: a stored "Lakeview" is found
                // when "lakeview" is typed, and its entry is updated instead of a second one being
                // added.
                var existingRecentSearchSearchText = recentSearches
                                                         .Where(x => x.SearchData.SearchText.Equals(searchText.Trim(), StringComparison.OrdinalIgnoreCase))
                                                         .FirstOrDefault();

                if (existingRecentSearchSearchText == null)
                {
                    existingRecentSearchSearchText = recentSearches
                                      .Where(x => x.SearchData.Location == searchText)
                                      .FirstOrDefault();
                }

                if (existingRecentSearchSearchText == null)
                {
                    await RenvedorApp.Current.Preferences.AddRecentlySearchItemAsync(newRecentSearchItem);
                }
                else
                {
                    // When an entry matches, only its stored text is refreshed; the rest of the
                    // stored entry is reloaded by ID and kept.
                    var returnedRecentSearch = await RenvedorApp.Current.Preferences.GetRecentSearchAsync(existingRecentSearchSearchText.ID);

                    if (returnedRecentSearch != null)
                    {
                        returnedRecentSearch.SearchText = newRecentSearchItem.SearchText;
                        await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(returnedRecentSearch);
                    }
                }
                

                // The results are filled and scrolled to the top on the main thread; the screen is
                // switched by the caller after DoSearch returns.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CampgroundSearchResults.Clear();

                    foreach (var foundListing in matchingCampgrounds)
                    {
                        CampgroundSearchResults.Add(foundListing);
                    }

                    ScrollToItem(0);
                });

                // Availability is fetched only when the user has set an availability filter.
                if (!SearchAvailabilityFilter.IsCleared)
                {                   
                    LoadSAForFirstItemAsync();
                }
            }
            else
            {
                // When the answer is null, the screen and the current results stay as they were.
                RenvedorApp.Current.MessageManager.ShortAlert(AppResources._no_campgrounds_found);
            }
        }
     
        /// <summary>
        /// Builds a count label that uses the singular word when count is 1 and the plural
        /// otherwise, and adds "near" plus the location when one is given. Example: (3, "Austin")
        /// gives "3 … near Austin".
        /// </summary>
        private string GetResultsText(int count, string location)
        {
            var text = count == 1 ? "RENVEDOR" : "KOAs";

            if (!string.IsNullOrEmpty(location))
                return $"{count} {text} near {location}";

            return $"{count} {text}";
        }

        /// <summary>
        /// Consumes SkipTextEvent: when it is set, it is reset and nothing else happens. Otherwise
        /// the trimmed text chooses the path. With more than 2 characters, suggestions are fetched;
        /// with 2 or fewer, the stored recent searches are shown, or the Background screen when
        /// there are none. Example: "ab" shows recent searches and "abc" fetches suggestions.
        /// SearchBarText must not be null here, because Trim is called on it.
        /// </summary>
        private async Task AutoSuggestSearch()
        {
            if (!SkipTextEvent)
            {
                var searchText = SearchBarText.Trim();

                if (!string.IsNullOrWhiteSpace(searchText) && searchText.Length > 2)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RecentSearches.Clear();
                    });

                    // Cancelling the previous source makes GetAutoSuggest's token checks drop that
                    // request's late answer.
                    _tokenSource?.Cancel();
                    var tokenSource = new CancellationTokenSource();
                    _tokenSource = tokenSource;
                    _token = tokenSource.Token;
                    try
                    {
                        await GetAutoSuggest(searchText, tokenSource.Token);                          
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {                        
                        // A newer call may already have replaced the shared source, so it is
                        // cleared only if it is still this call's source.
                        if (_tokenSource == tokenSource)
                            _tokenSource = null;
                        tokenSource.Dispose();
                    }
                }
                else
                {
                    // Short or empty text shows stored recent searches instead of suggestions.
                    var recentSearches = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();
                    if (recentSearches?.Count > 0)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            RecentSearches.Clear();
                            foreach (var recentSearch in recentSearches)
                            {
                                RecentSearches.Add(recentSearch);
                            }
                        });

                        CurrentContentScreen = FindARenvedorScreen.RecentlySearched;
                    }
                    else
                    {
                        CurrentContentScreen = FindARenvedorScreen.Background;
                    }
                }
            }
            else
            {
                // Consuming the flag here means only one call is skipped per assignment.
                SkipTextEvent = false;
            }
        }

        /// <summary>
        /// The search itself is not given the token; cancellation is checked after the answer
        /// arrives and while locations are added. Suggestions appear only when the answer has
        /// campgrounds: campgrounds are listed first, then locations. An answer with locations but
        /// no campgrounds leaves the current suggestions and screen unchanged.
        /// </summary>
        private async Task GetAutoSuggest(string searchText, CancellationToken token)
        {
            searchText = searchText.Trim();

            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();

            var recentSearchFactory = new RecentSearchFactory();
            var searchBLL = new SearchBLL(deviceProfile, contentProfile);
            var searchResults = await searchBLL.SearchAsync(searchText);

            var listMatchingCampgrounds = new List<FindARenvedorListItemViewModel>();

            if (searchResults != null && !token.IsCancellationRequested)
            {
                if (searchResults?.Campgrounds?.Any() == true)
                {

                    listMatchingCampgrounds = recentSearchFactory.ConstructFindARenvedorListViewModels(searchResults.Campgrounds);

                    if (searchResults.SearchLocationList?.Any() == true)
                    {
                        foreach (var location in searchResults.SearchLocationList)
                        {
                            if (!token.IsCancellationRequested)
                            {
                                // Locations for which the factory returns null are left out of the
                                // suggestions.
                                var result = recentSearchFactory.ConstructViewModel(location);
                                if (result != null)
                                {
                                    listMatchingCampgrounds.Add(result);
                                }
                            }
                            else
                            {
                                // On cancellation partway through, the suggestion list is emptied
                                // instead of showing a partial one.
                                AutoSuggestionListView.Clear();
                                return;
                            }
                        }
                    }

                    if (!token.IsCancellationRequested)
                    {
                        // The list is replaced as a whole, so the setter notifies bindings of the
                        // new collection.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            AutoSuggestionListView = new ObservableCollection<FindARenvedorListItemViewModel>(listMatchingCampgrounds);
                        });

                        CurrentContentScreen = FindARenvedorScreen.AutoSuggest;
                    }
                    else
                    {
                        AutoSuggestionListView.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Starts a full search. It cancels any pending suggestions and resets LastSeenResultItem.
        /// Blank text re-ranks the loaded Campgrounds when results are not already shown, or flags
        /// an error when none are loaded. Other text goes to DoSearch. Afterwards a single result
        /// opens its detail page and resets the page to recent searches; any other count shows the
        /// results screen.
        /// </summary>
        private async Task Search()
        {
            // Set first so any text change during the search does not start a suggestion pass.
            SkipTextEvent = true;

            try
            {
                // Errors from Cancel are swallowed so they cannot stop the search.
                _tokenSource?.Cancel();
            }
            catch
            {

            }

            LastSeenResultItem = 0;

            if (SearchBarText != null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SkipTextEvent = true;
                });

                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                var photoRequestMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile);

                var distanceType = await RenvedorApp.Current.Preferences.DistanceType();
                var campgroundViewModelFactory = new CampgroundListItemViewModelFactory();

                if (string.IsNullOrWhiteSpace(SearchBarText))
                {
                    // Blank text while results are already on screen reloads nothing, and the
                    // current list stays.
                    if (CurrentContentScreen != FindARenvedorScreen.CampgroundResults)
                    {
                        // Campgrounds is read directly, so it must not be null here.
                        if (Campgrounds.Count <= 0)
                        {
                            IsResultsErrorVisible = true;
                        }
                        else
                        {
                            // Re-filters by ref, so Campgrounds may be replaced by the filtered
                            // list.
                            CampgroundFilterBLL.FilterCampgrounds(ref Campgrounds, CampgroundFilter);

                            var newCampgroundItemsToDisplay = campgroundViewModelFactory
                                .ConstructCampgroundListItemViewModels(Campgrounds, photoRequestMaxWidth, distanceType);

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                CampgroundSearchResults.Clear();

                                foreach (var foundListing in newCampgroundItemsToDisplay)
                                {
                                    CampgroundSearchResults.Add(foundListing);
                                }

                                ScrollToItem(0);
                            });

                            if (!SearchAvailabilityFilter.IsCleared)
                            {                                
                                LoadSAForFirstItemAsync();
                            }
                        }
                    }
                }
                else
                {
                    
                    await DoSearch(SearchBarText);

                }

                // Also applies to the blank-text path: when exactly one loaded campground results,
                // its page opens directly.
                if (CampgroundSearchResults.Count == 1)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The detail page takes an integer ID, so the result's CampgroundID is
                        // converted.
                        await (Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new Views.Campground.HomePage(Convert.ToInt32(CampgroundSearchResults[0].CampgroundID)));

                        CampgroundSearchResults.Clear();
                        RecentSearches.Clear();

                        // Resets the search state, so the page shows recent searches when the user
                        // comes back from the detail page.
                        SearchBarText = string.Empty;

                        var recentSearches = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();
                        foreach (var recentSearch in recentSearches)
                        {
                            RecentSearches.Add(recentSearch);
                        }

                        CurrentContentScreen = FindARenvedorScreen.RecentlySearched;
                    });
                }

                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        CurrentContentScreen = FindARenvedorScreen.CampgroundResults;
                    });
                }
            }
        }

        /// <summary>
        /// One-shot flag: AutoSuggestSearch resets it and skips its work when it is set. Code sets
        /// it before writing SearchBarText, and Search sets it when a search starts.
        /// </summary>
        public bool SkipTextEvent;
        
        /// <summary>
        /// Finds the tapped entry in the displayed list by ID and does nothing for an unknown ID. A
        /// campground entry is saved again and its page opened. Any other entry either reruns
        /// DoSearch, when it has no coordinates, or loads nearby campgrounds for its stored
        /// position. The tapped entry is then moved to the top of the list.
        /// </summary>
        private async Task RecentlySearchedItemTapped(int recentlySearchedItemID)
        {
            var selectedRecentlySearchedItem = RecentSearches.Where(x => x.ID == recentlySearchedItemID).FirstOrDefault();

            if (selectedRecentlySearchedItem != null)
            {
                // The type comparison ignores case; entries built by DoSearch are typed "Location"
                // and take the other branch.
                if (selectedRecentlySearchedItem.SearchData.SearchType.Equals("Campground", StringComparison.OrdinalIgnoreCase))
                {
                    await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(selectedRecentlySearchedItem);

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Views.Campground.HomePage(Convert.ToInt32(selectedRecentlySearchedItem.SearchData.CampgroundID)));
                    });
                }
                else
                {

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<ILoadingPageService>().ShowLoadingPage();                        
                    });

                    // Coordinates are stored only for single-location searches, chosen popup
                    // locations and suggestions, so other entries repeat the original text search.
                    if (string.IsNullOrWhiteSpace(selectedRecentlySearchedItem.SearchData.Latitude) && string.IsNullOrWhiteSpace(selectedRecentlySearchedItem.SearchData.Longitude))
                    {
                        await DoSearch(selectedRecentlySearchedItem.SearchData.SearchText);
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(() => {
                            SkipTextEvent = true;
                            // SkipTextEvent is set just before the text is written, so the text
                            // change does not start a suggestion pass.
                            SearchBarText = selectedRecentlySearchedItem.SearchData.Location;                            
                        });

                        var position = new Position(Convert.ToDouble(selectedRecentlySearchedItem.SearchData.Latitude), Convert.ToDouble(selectedRecentlySearchedItem.SearchData.Longitude));
                        MapPosition = position;
                        List<CampgroundListItemViewModel> campgroundListItemViewModels = await CampgroundsBLL.GetNearbyCampgroundsViewModelAsync(position);

                        // Matches first, then nearest to the device's current location, unlike
                        // DoSearch, which orders by distance from the search reference.
                        campgroundListItemViewModels = campgroundListItemViewModels
                            .OrderByDescending(c => c.IsFilterMatch.HasValue && c.IsFilterMatch.Value)                            
                            .ThenBy(c => c.DistanceFromCurrentLocation)                            
                            .ToList();

                        // Keeps at most as many campgrounds as the entry recorded. Example:
                        // NearbyLocations 4 with 10 found keeps the first 4; NearbyLocations 0
                        // with 10 found keeps none, which shows the error label.
                        if (selectedRecentlySearchedItem.SearchData.NearbyLocations < campgroundListItemViewModels.Count)
                            campgroundListItemViewModels = campgroundListItemViewModels.Take(selectedRecentlySearchedItem.SearchData.NearbyLocations).ToList();

                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // An empty list only shows the error label; the previous results are
                            // not cleared in this branch.
                            if (campgroundListItemViewModels.Count == 0)
                            {
                                IsResultsErrorVisible = true;
                            }
                            else if (campgroundListItemViewModels.Count == 1)
                            {
                                // A single campground opens its detail page directly, and the page
                                // is reset to the stored recent searches.
                                await (Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new Views.Campground.HomePage(Convert.ToInt32(campgroundListItemViewModels[0].CampgroundID)));
                                SearchBarText = string.Empty;
                                RecentSearches.Clear();

                                var recentSearches = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();

                                if (recentSearches.Count > 0)
                                {
                                    foreach (var recentSearch in recentSearches)
                                    {
                                        RecentSearches.Add(recentSearch);
                                    }

                                    CurrentContentScreen = FindARenvedorScreen.RecentlySearched;
                                }
                            }
                            else
                            {

                                // Two or more campgrounds replace the current results and scroll
                                // to the top.
                                CampgroundSearchResults.Clear();
                                foreach (var foundListing in campgroundListItemViewModels)
                                {                                    
                                    CampgroundSearchResults.Add(foundListing);
                                }

                                ScrollToItem(0);
                            }
                        });
                    }

                    // The entry is saved again whichever path ran above.
                    await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(selectedRecentlySearchedItem);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                        CurrentContentScreen = FindARenvedorScreen.CampgroundResults;
                    });

                    if (!SearchAvailabilityFilter.IsCleared)
                    {
                        LoadSAForFirstItemAsync();
                    }
                }

                // Moves the tapped entry to the top of the displayed list, after the other queued
                // main-thread updates.
                MainThread.BeginInvokeOnMainThread(() => RecentSearches.Move(RecentSearches.IndexOf(selectedRecentlySearchedItem), 0));
            }
        }        

        /// <summary>
        /// A campground suggestion opens its detail page and leaves the suggestion screen in place
        /// for when the user returns. A location suggestion loads nearby campgrounds for its
        /// coordinates, in the order the service returns them and with no cap. Either way, the
        /// tapped suggestion is then recorded as a recent search.
        /// </summary>
        private async Task AutoSuggestItemTapped(FindARenvedorListItemViewModel findARenvedorListItemViewModel)
        {
            RecentSearchFactory recentSearchFactory = new RecentSearchFactory();

            if (findARenvedorListItemViewModel.SearchData.SearchType.Equals("Campground", StringComparison.OrdinalIgnoreCase))
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Views.Campground.HomePage(Convert.ToInt32(findARenvedorListItemViewModel.SearchData.CampgroundID)));
                    CurrentContentScreen = FindARenvedorScreen.AutoSuggest;
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();                    
                    // The old results are cleared while loading so they are not shown next to the
                    // new ones.
                    CampgroundSearchResults.Clear();
                });

                var contentProfile = RenvedorApp.Current.GetContentProfile();

                var position = new Position(Convert.ToDouble(findARenvedorListItemViewModel.SearchData.Latitude), Convert.ToDouble(findARenvedorListItemViewModel.SearchData.Longitude));
                MapPosition = position;
                // Populates the nearby list from the tapped suggestion's coordinates, parsed with
                // the current culture.
                List<CampgroundListItemViewModel> campgroundListItemViewModels = await CampgroundsBLL.GetNearbyCampgroundsViewModelAsync(position);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    foreach (var foundListing in campgroundListItemViewModels)
                    {
                        CampgroundSearchResults.Add(foundListing);
                    }

                    ScrollToItem(0);

                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    CurrentContentScreen = FindARenvedorScreen.CampgroundResults;
                });
            }

            // save autosuggest search matching items              
            var newRecentSearch = recentSearchFactory.Construct(findARenvedorListItemViewModel);
            var recentSearches = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();
            // Stored SearchText is compared with the tapped item's Location ignoring case, and
            // stored Location with the tapped item's SearchText exactly.
            var existingRecentSearchSearchText = recentSearches
                .Where(x => x.SearchData.SearchText.Equals(findARenvedorListItemViewModel.SearchData.Location, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            var existingRecentSearchLocation = recentSearches
                .Where(x => x.SearchData.Location == findARenvedorListItemViewModel.SearchData.SearchText).FirstOrDefault();

            // Same four cases as in PromptUserToSelectLocation: add, overwrite the one matching
            // entry, or replace both matches with the new entry.
            if (existingRecentSearchSearchText == null && existingRecentSearchLocation == null)
            {
                await RenvedorApp.Current.Preferences.AddRecentlySearchItemAsync(newRecentSearch);
            }
            else if (existingRecentSearchSearchText != null && existingRecentSearchLocation == null)
            {
                newRecentSearch.ID = (existingRecentSearchSearchText.ID);
                await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(newRecentSearch);
            }
            else if (existingRecentSearchSearchText == null && existingRecentSearchLocation != null)
            {
                newRecentSearch.ID = (existingRecentSearchLocation.ID);
                await RenvedorApp.Current.Preferences.UpdateRecentlySearchedAsync(newRecentSearch);
            }
            else
            {
                await RenvedorApp.Current.Preferences.DeleteRecentlySearchedAsync(existingRecentSearchSearchText.ID);
                await RenvedorApp.Current.Preferences.DeleteRecentlySearchedAsync(existingRecentSearchLocation.ID);
                await RenvedorApp.Current.Preferences.AddRecentlySearchItemAsync(newRecentSearch);

                MainThread.BeginInvokeOnMainThread(() => {
                    RecentSearches.Remove(existingRecentSearchLocation);
                    RecentSearches.Remove(existingRecentSearchSearchText);
                });
            }

        }
        /// <summary>
        /// Only hides the keyboard through the platform helper; no search is started.
        /// </summary>
        private void SearchBarClicked()
        {            
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
        }

        /// <summary>
        /// Acts only when the text is longer than 2 characters or results are shown; otherwise
        /// nothing changes. Example: "ab" on the recent-search screen is left as is. Stored
        /// searches are loaded before anything is reset, and then the screen becomes
        /// RecentlySearched, or Background when none are stored. SearchBarText must not be null,
        /// because its characters are counted.
        /// </summary>
        private async Task ClearSearchBar()
        {
            if (SearchBarText.Count() > 2 || CurrentContentScreen == FindARenvedorScreen.CampgroundResults)
            {
                //update Recent Search List
                var recentSearchResults = await RenvedorApp.Current.Preferences.GetRecentlySearchViewModelsAsync();

                // Set before clearing the text so the empty text does not start a suggestion pass.
                SkipTextEvent = true;
                SearchBarText = string.Empty;
                IsResultsErrorVisible = false;

                AutoSuggestionListView.Clear();
                RecentSearches.Clear();

                LastSeenResultItem = 0;

                foreach (var result in recentSearchResults)
                {
                    RecentSearches.Add(result);
                }

                CurrentContentScreen = recentSearchResults.Count() > 0 ? FindARenvedorScreen.RecentlySearched : FindARenvedorScreen.Background;
                
            }
        }
        
        /// <summary>
        /// Returns at once and does its work later on the main thread, so callers do not await it.
        /// It skips an empty result list, fetches the first result's campground and asks
        /// ReservationsBLL for availability under SearchAvailabilityFilter. It then sets that
        /// item's tent, RV and cabin flags, its reserve links or its error. Only item 0 is ever
        /// updated.
        /// </summary>
        public void LoadSAForFirstItemAsync()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!CampgroundSearchResults.Any() || CampgroundSearchResults.ElementAtOrDefault(0) == null)
                    return;

                // Marked unfinished while the lookup runs; it is set back to true at the end,
                // whatever the outcome.
                CampgroundSearchResults[0].HasSearchAvailabilityFinished = false;

                var campgroundId = CampgroundSearchResults[0].CampgroundID;
                // The campground is fetched again by ID to build the availability request from its
                // details.
                var campgroundViewModel = await CampgroundsBLL.GetCampgroundAsync(campgroundId, true);

                var searchAvailability = SearchAvailabilityFactory.ConstructSearchAvailability(campgroundViewModel, SearchAvailabilityFilter);

                // Uses DeviceProfile as it currently stands, together with the shared content
                // profile and CampgroundsBLL.
                var reservationsBLL = new ReservationsBLL(DeviceProfile, ContentProfile, CampgroundsBLL);

                var searchAvailabilityDetails = await reservationsBLL.GetSearchAvailabilityDetailsAsync(searchAvailability);                
                    
                // A null answer or one carrying an error message takes the error branch.
                if (searchAvailabilityDetails != null && string.IsNullOrEmpty(searchAvailabilityDetails.ErrorMessage))
                {
                    // An answer with no reservation details hides the availability section for
                    // this item.
                    if (!searchAvailabilityDetails.ReservationsDetails.Any())
                    {
                        CampgroundSearchResults[0].IsSearchAvailabilityVisible = false;
                    }
                    else
                    {
                        // Each site class is set only when the filter asks for it and a detail
                        // with its SiteClassId exists: 1 for tents, 2 for RVs, 3 for cabins.
                        // Example: the filter asks for tents and RVs, and the details have class 1
                        // (available) and class 3. Tents get both flags true plus the URL, RVs get
                        // both false because class 2 is missing, and cabins get both false because
                        // the filter does not ask for them.
                        if (SearchAvailabilityFilter.HasTentSite
                            && searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 1).FirstOrDefault() != null)
                        {
                            CampgroundSearchResults[0].FilterHasTentSites = true;
                            CampgroundSearchResults[0].HasTentSites = searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 1).FirstOrDefault().IsAvailable;
                            CampgroundSearchResults[0].TentReserveUrl = searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 1).FirstOrDefault().ReserveLinkUrl;
                        }
                        else
                        {
                           CampgroundSearchResults[0].HasTentSites = false;
                           CampgroundSearchResults[0].FilterHasTentSites = false;
                        }

                        if (SearchAvailabilityFilter.HasRvSites
                            && searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 2).FirstOrDefault() != null)
                        {
                            CampgroundSearchResults[0].FilterHasRvSites = true;
                            CampgroundSearchResults[0].HasRVSites = searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 2).FirstOrDefault().IsAvailable;
                            CampgroundSearchResults[0].RvReserveUrl = searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 2).FirstOrDefault().ReserveLinkUrl;
                        }
                        else
                        {
                           CampgroundSearchResults[0].HasRVSites = false;
                           CampgroundSearchResults[0].FilterHasRvSites = false;
                        }

                        if (SearchAvailabilityFilter.HasCabinLodging
                            && searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 3).FirstOrDefault() != null)
                        {
                            CampgroundSearchResults[0].FilterHasCabinLodgingSites = true;
                            CampgroundSearchResults[0].HasLodgingSites = searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 3).FirstOrDefault().IsAvailable;
                            CampgroundSearchResults[0].CabinLodgingReserveUrl = searchAvailabilityDetails.ReservationsDetails.Where(x => x.SiteClassId == 3).FirstOrDefault().ReserveLinkUrl;
                        }
                        else
                        {
                           CampgroundSearchResults[0].HasLodgingSites = false;
                           CampgroundSearchResults[0].FilterHasCabinLodgingSites = false;
                        }
                    }
                }
                else
                {
                    // The message is read with ?. because this branch also covers a null answer.
                    CampgroundSearchResults[0].HasSearchAvailabilityErrorMessage = true;
                    CampgroundSearchResults[0].ErrorMessage = searchAvailabilityDetails?.ErrorMessage;
                }

                // Set after every outcome so the item can show the result of the lookup;
                // ScrollToItem resets it to false.
                CampgroundSearchResults[0].HasSearchAvailabilityFinished = true;
            });
        }
    }
}
