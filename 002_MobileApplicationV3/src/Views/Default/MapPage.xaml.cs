/*
 * Shows the filtered campgrounds as pins on a Google Maps based CustomMap, with bottom tabs that
 * switch between the map, a photo view and a list view. The two non-map views are bound to one
 * shared collection. The constructor chosen sets an optional target, either a position or a
 * campground ID. On the first OnAppearing the page loads and filters campgrounds, picks the
 * starting camera and wires the map events. Later appearances restore the last camera and refilter
 * only when the app-wide filter object has changed. Tapping a pin fills an overlay list keyed by
 * the campground ID stored in the pin's label, and hiding the overlay empties that list.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Maps;
using Renvedor.MobileApplicationV3.ViewModels;
using SkiaSharp.Extended.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    using Campground = Renvedor.MobileApplicationV3.Models.Campground;

    public partial class MapPage : ContentPage
	{
		#region Globals
		private int _maxList = 20;
        /// <summary>
        /// Fallback camera target, used when neither a saved location, a goto position nor a
        /// campground ID supplies one.
        /// </summary>
        private Position _defaultPosition = new Position(39.833333, -98.583333);
        private double _defaultZoom = 8;
        private Helpers.Position _gotoPosition;
        private CampgroundsBLL _campgroundsBLL;
        private CampgroundFilterBLL _campgroundFilterBLL;
        private CampgroundFilter _campgroundFilter;
        private ObservableCollection<CampgroundListItemViewModel> _overlayCampgrounds;
        private ObservableCollection<CampgroundListItemViewModel> _sharedCampgrounds;
        public CustomMap map;
		private int _currentCenterItemIndex;
		private bool _awaitScroll;
		private int _scrollIndex;
		private DateTime _scrollStartTime;
		private DistanceType _distanceType;
        #endregion Globals
        #region Constructors
        /// <summary>
        /// Each constructor hooks PageAppearing, so on every appearance both PageAppearing and the
        /// OnAppearing override run, and each records a page-load analytics event.
        /// </summary>
        public MapPage()
        {
            InitializeComponent();
            this.Appearing += PageAppearing;
        }
        /// <summary>
        /// A non-null goto position takes precedence over the saved nearby location, but only on
        /// the first appearance, when the map is built.
        /// </summary>
        public MapPage(Helpers.Position gotoPosition)
        {
            InitializeComponent();
            _gotoPosition = gotoPosition;
            this.Appearing += PageAppearing;
        }
        /// <summary>
        /// A non-zero ID centres the first camera on that campground and, once the map loads,
        /// selects its pin.
        /// </summary>
        public MapPage(int campgroundId)
        {
            InitializeComponent();
            _campgroundId = campgroundId;
            this.Appearing += PageAppearing;
        }
        #endregion Constructors
        #region Page life cycle
        private async void PageAppearing(object sender, EventArgs e)
        {
            // Forces portrait while the page is shown; OnDisappearing unlocks orientation again.
            DependencyService.Get<IOrientationService>().Portrait();
            //Filter
            FontImageSource fontImageSource = new FontImageSource
            {
                Glyph = "\uf0b0"
            };
            // The filter icon shows filter state: a gray regular glyph when no filter is set, and
            // a red solid glyph when one is active.
            if (RenvedorApp.Current.IsCampgroundFilterEmpty())
            {
                fontImageSource.FontFamily = "FontAwesomeRegular";
                fontImageSource.Color = (Color)Application.Current.Resources["Gray"];
                fontImageSource.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                fontImageSource.FontFamily = "FontAwesomeSolid";
                fontImageSource.Color = (Color)Application.Current.Resources["Red"];
                fontImageSource.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            FilterToolbarItem.IconImageSource = fontImageSource;
            //Track
            string tsPageName = "default_" + GetType().Name;
            // ConfigureAwait(false) lets the rest of this method resume off the UI thread, so
            // nothing after this await touches controls.
            string tsPageId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(tsPageName, null, tsPageId ?? "");
        }
        protected override void OnDisappearing()
        {
            DependencyService.Get<IOrientationService>().Unlock();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            _contentProfile = RenvedorApp.Current.GetContentProfile();
            await RenvedorApp.Current.AttemptToUpdateLocationAsync(_deviceProfile, _contentProfile, false);
            _distanceType = await RenvedorApp.Current.Preferences.DistanceType();
            // The list and photo views get the same collection instance, so filling it once
            // updates both tabs.
            _sharedCampgrounds = _sharedCampgrounds ?? new ObservableCollection<CampgroundListItemViewModel>();
            cvCampgroundsList.ItemsSource = _sharedCampgrounds;
            cvCampgroundsPhoto.ItemsSource = _sharedCampgrounds;
            // A null business object marks the first appearance; every later appearance goes to
            // the else branch and reuses the existing map.
            if (_campgroundsBLL == null)
            {
                // A saved position with a latitude or longitude of exactly zero counts as unset,
                // and the default position is kept.
                Helpers.Position savedPosition = _gotoPosition ?? await RenvedorApp.Current.Preferences.LocationNearbyLatLong();
                if (savedPosition != null && savedPosition.Latitude != 0 && savedPosition.Longitude != 0)
                {
                    _defaultPosition = new Position(savedPosition.Latitude, savedPosition.Longitude);
                }
                _campgroundsBLL = new CampgroundsBLL(_contentProfile);
                _campgroundFilterBLL = new CampgroundFilterBLL();
                _campgroundFilter = RenvedorApp.Current.CampgroundFilter;
                // Hiding the overlay here clears it, so it starts empty until a pin is tapped.
                _overlayCampgrounds = _overlayCampgrounds ?? new ObservableCollection<CampgroundListItemViewModel>();
                NearbyCampgroundsOverlay.ItemsSource = _overlayCampgrounds;
                NearbyCampgroundsOverlay.HeightRequest = RenvedorApp.Current.CampgroundListViewRowHeight;
                EnableNearbyCampgroundsOverlayVisibility(false);
                NearbyCampgroundsOverlay.Scrolled += OnNearbyCampgroundsOverlayScrolled;
                map = new CustomMap();
                List<Campground> filteredCampgrounds = await _campgroundsBLL.GetCampgroundsAsync();
                // FilterCampgrounds takes the list by ref and may replace it, so map.Campgrounds
                // is read from the variable after the call.
                _campgroundFilterBLL.FilterCampgrounds(ref filteredCampgrounds, _campgroundFilter);
                map.Campgrounds = filteredCampgrounds;
                if (_campgroundId != 0)
                {
                    Campground campground = map.Campgrounds.FirstOrDefault(x => x.CampgroundID == Convert.ToInt32(_campgroundId));
                    // A campground missing from the filtered list is ignored, leaving the earlier
                    // position and no initial pin selection.
                    if (campground != null)
                    {
                        map.InitialCampgroundID = _campgroundId;
                        _defaultPosition = new Position(Convert.ToDouble(campground.Latitude), Convert.ToDouble(campground.Longitude));
                    }
                }
                // Campground position overrides the saved or goto position; for example, with
                // campground ID 42 in the list, the camera opens on that campground at zoom 8.
                map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(_defaultPosition, _defaultZoom);
                // Search items are built only if none exist yet; the filter branch below rebuilds
                // them.
                Campgrounds = Campgrounds ?? GetCampgroundSearchItemsAsync();
                map.OnPinClicked += OnPinClicked;
                map.OnInfoClosed += OnInfoWindowClosed;
                map.OnMapLoaded += OnMapLoaded;
                map.CameraIdled += Map_CameraIdled;
                cvMap.Content = map;
                // Records the street button as the active map type so the first MapType_Clicked
                // can re-enable it.
                _previousTypeButton = btnStreet;
            }
            else
            {
                // Restores the centre stored by Map_CameraIdled and the map's saved zoom, so
                // returning from another page keeps the user's view.
                map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(map.CurrentUserMapCenterPosition, map.SavedZoom);
                // This is a reference comparison: refiltering happens only when the app holds a
                // different filter object, not when the same object was changed in place.
                if (RenvedorApp.Current.CampgroundFilter != _campgroundFilter)
                {
                    _campgroundFilter = RenvedorApp.Current.CampgroundFilter;
                    List<Campground> filteredCampgrounds = map.Campgrounds;
                    if (_campgroundFilter != null)
                    {
                        _campgroundFilterBLL.FilterCampgrounds(ref filteredCampgrounds, _campgroundFilter);
                    }
                    else
                    {
                        _campgroundFilterBLL.FilterCampgrounds(ref filteredCampgrounds, null);
                    }
                    map.Campgrounds = filteredCampgrounds;
                    Campgrounds = GetCampgroundSearchItemsAsync();
                    // Order matters here: the map list and search items are replaced before the
                    // map and the shared list are told to refresh.
                    map.OnFilterChanged();
                    PopulateList();
                }
                // The overlay is shown again for a still-selected pin without refilling its items.
                if (map.SelectedPin != null)
                {
                    EnableNearbyCampgroundsOverlayVisibility(true);
                }
            }
            //Track
            string tsPageName = "default_" + GetType().Name;
            string tsPageId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(tsPageName, null, tsPageId ?? "");
        }
        private void Map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // Stores every settled camera target so the next OnAppearing can reopen the map at the
            // same centre.
            map.CurrentUserMapCenterPosition = new Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
        }
        #endregion Page life cycle
        #region View methods
        #region Obseravable collection changes
        /// <summary>
        /// Keeps favorite tracking in step with the photo collection: handlers are attached to
        /// added items and detached from removed ones so removed items stop raising page
        /// notifications.
        /// </summary>
        private void OcPhotoCampgrounds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CampgroundListItemViewModel newItem in e.NewItems)
                {
                    newItem.PropertyChanged += CampgroundPhotoItem_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (CampgroundListItemViewModel oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= CampgroundPhotoItem_PropertyChanged;
                }
            }
        }
        private void OcListCampgrounds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CampgroundListItemViewModel newItem in e.NewItems)
                {
                    newItem.PropertyChanged += CampgroundListItem_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (CampgroundListItemViewModel oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= CampgroundListItem_PropertyChanged;
                }
            }
        }
        #endregion Obseravable collection changes
        #region Property changes
        /// <summary>
        /// Only IsFavorite changes are forwarded, as a page property change named after the photo
        /// collection; other property changes are ignored.
        /// </summary>
        private void CampgroundPhotoItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFavorite")
            {
                OnPropertyChanged("ocPhotoCampgrounds");
            }
        }
        private void CampgroundListItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFavorite")
            {
                OnPropertyChanged("ocListCampgrounds");
            }
        }
        #endregion Property changes
        #region Controls events
        /// <summary>
        /// CreatePin writes the campground ID into the pin label, so a label that does not parse as
        /// an integer leaves the overlay and SelectedPinLast unchanged.
        /// </summary>
        private void OnPinClicked()
        {
            int sCampgroundID;
            if (Int32.TryParse(map.SelectedPin.Label, out sCampgroundID))
            {
                map.SelectedPinLast = map.SelectedPin;
                EnableNearbyCampgroundsOverlayVisibility(true);
                PopulateCampgroundsOverlayList(sCampgroundID);
            }
        }
        /// <summary>
        /// When the page was opened for a campground, finds its pin by label text (ID 42 matches
        /// label "42"), creates it if the map lacks it, then selects it and runs OnPinClicked so
        /// the overlay opens. The loading indicator is hidden in every case.
        /// </summary>
        private void OnMapLoaded()
        {
            if (_campgroundId != 0)
            {
                var currentPin = map.Pins.FirstOrDefault(x => x.Label == Convert.ToString(_campgroundId));
                if (currentPin == null)
                {
                    currentPin = CreatePin(_campgroundId);
                    // CreatePin returns null when the campground is not in the filtered list, and
                    // then no pin is added or selected.
                    if (currentPin != null)
                    {
                        map.Pins.Add(currentPin);
                    }
                }
                if (currentPin != null)
                {
                    map.SelectedPin = currentPin;
                    OnPinClicked();
                }
            }
            MainThread.BeginInvokeOnMainThread(() => {
                LoadingIndicator.IsVisible = false;
            });
        }
        /// <summary>
        /// Hides the overlay only after the info window closes with no pin left selected.
        /// </summary>
        private void OnInfoWindowClosed()
        {
            if (map.SelectedPin == null)
            {
                EnableNearbyCampgroundsOverlayVisibility(false);
            }
        }
        #endregion Controls Events
        #region Controls visibility
        /// <summary>
        /// UI changes are posted to the main thread because callers include map callbacks. Hiding
        /// also empties the overlay collection, so showing it again needs a fresh populate call, as
        /// lMap_Clicked does.
        /// </summary>
        public void EnableNearbyCampgroundsOverlayVisibility(bool isVisible)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                NearbyCampgroundsOverlay.IsVisible = isVisible;
                if (!isVisible)
                {
                    _overlayCampgrounds.Clear();
                }
            });
        }
        #endregion Controls visibility
        #region Methods
        /// <summary>
        /// Looks only in the filtered map list, so a filtered-out campground yields null. The pin
        /// label carries the ID as text for OnPinClicked to parse, and Tag keeps the Campground
        /// object.
        /// </summary>
        private Pin CreatePin(int sCampgroundID)
        {
            Campground c = map.Campgrounds.FirstOrDefault(x => x.CampgroundID == sCampgroundID);
            if (c == null) { return null; }
            return new Pin
            {
                Position = new Position(Convert.ToDouble(c.Latitude), Convert.ToDouble(c.Longitude)),
                Label = Convert.ToString(c.CampgroundID),
                Address = c.Address,
                Tag = c
            };
        }
        #endregion Methods
        #region Event Handlers
        private void Filter_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new FilterPage());
            });
        }
        private void MapTypes_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                cvMapTypes.IsVisible = !cvMapTypes.IsVisible;
            });
        }
        /// <summary>
        /// Picks the map type from the button's StyleId. Any ID other than satellite, hybrid or
        /// terrain, including btnStreet, falls back to Street. The chosen button is then disabled
        /// and grayed, and the previously chosen one is re-enabled and whitened.
        /// </summary>
        private void MapType_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                switch (button.StyleId)
                {
                    case "btnSatellite":
                        if (map.MapType != MapType.Satellite)
                            map.MapType = MapType.Satellite;
                        break;
                    case "btnHybrid":
                        if (map.MapType != MapType.Hybrid)
                            map.MapType = MapType.Hybrid;
                        break;
                    case "btnTerrain":
                        if (map.MapType != MapType.Terrain)
                            map.MapType = MapType.Terrain;
                        break;
                    default:
                        if (map.MapType != MapType.Street)
                            map.MapType = MapType.Street;
                        break;
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    button.IsEnabled = false;
                    button.BackgroundColor = Color.Gray;
                    if (_previousTypeButton != null)
                    {
                        _previousTypeButton.IsEnabled = true;
                        _previousTypeButton.BackgroundColor = Color.White;
                    }
                });
                _previousTypeButton = button;
            }
            // The map-type panel closes even when the sender is not a Button.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                cvMapTypes.IsVisible = false;
            });
        }
        private Button _previousTypeButton = null;
        private void MapTypesClose_Tapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                cvMapTypes.IsVisible = false;
            });
        }
        /// <summary>
        /// Does nothing if the map is already visible. Switching to another tab cleared the
        /// overlay, so it is refilled from the selected pin's label. With no selected pin, the
        /// overlay is shown without being refilled.
        /// </summary>
        private void lMap_Clicked(object sender, EventArgs e)
        {
            if (cvMap.IsVisible) { return; }
            NavigationHelper.MakeBottomButtonActive(lMap, MapHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(lPhoto, PhotoHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(lList, ListHighlightBar);
            if (map.SelectedPin != null)
            {
                PopulateCampgroundsOverlayList(Convert.ToInt32(map.SelectedPin.Label));
            }
            EnableNearbyCampgroundsOverlayVisibility(true);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                cvCampgroundsList.IsVisible = false;
                cvCampgroundsPhoto.IsVisible = false;
                cvMap.IsVisible = true;
                cvSearchBar.IsVisible = true;
                cvMapTypesButton.IsVisible = true;
                LoadingIndicator.IsVisible = false;
            });
        }
        /// <summary>
        /// Refills the shared collection before showing the photo view. It then hides the map
        /// controls and the overlay and scrolls to the first item; group index -1 means the
        /// collection is not grouped.
        /// </summary>
        private void lPhoto_Clicked(object sender, EventArgs e)
        {
            if (cvCampgroundsPhoto.IsVisible)
            {
                return;
            }
            PopulateList();
            NavigationHelper.MakeBottomButtonActive(lPhoto, PhotoHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(lMap, MapHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(lList, ListHighlightBar);
            EnableNearbyCampgroundsOverlayVisibility(false);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                cvCampgroundsList.IsVisible = false;
                cvMap.IsVisible = false;
                cvSearchBar.IsVisible = false;
                cvMapTypesButton.IsVisible = false;
                cvCampgroundsPhoto.IsVisible = true;
                cvCampgroundsPhoto.ScrollTo(0, -1, ScrollToPosition.MakeVisible);
            });
        }
        /// <summary>
        /// Mirrors lPhoto_Clicked for the list view. Both bind the same collection, so PopulateList
        /// serves either tab.
        /// </summary>
        private void lList_Clicked(object sender, EventArgs e)
        {
            if (cvCampgroundsList.IsVisible)
            {
                return;
            }
            PopulateList();
            NavigationHelper.MakeBottomButtonActive(lList, ListHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(lMap, MapHighlightBar);
            NavigationHelper.MakeBottomButtonInactive(lPhoto, PhotoHighlightBar);
            EnableNearbyCampgroundsOverlayVisibility(false);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                cvMap.IsVisible = false;
                cvMapTypesButton.IsVisible = false;
                cvCampgroundsPhoto.IsVisible = false;
                cvSearchBar.IsVisible = false;
                cvCampgroundsList.IsVisible = true;
                cvCampgroundsList.ScrollTo(0, -1, ScrollToPosition.MakeVisible);
            });
        }
        /// <summary>
        /// Search items derived from the filtered campgrounds. Built on the first appearance and
        /// rebuilt whenever the filter object changes.
        /// </summary>
        public List<FindARenvedorResultItem> Campgrounds { get; set; }
        #endregion Event Handlers
        #endregion View methods
        #region Private Member
        /// <summary>
        /// Zero means no target campground. Only the int constructor sets it, and OnAppearing and
        /// OnMapLoaded both check it.
        /// </summary>
        private int _campgroundId { get; set; }
        private DeviceProfile _deviceProfile { get; set; }
        private ContentProfile _contentProfile { get; set; }
		#endregion Private Member
	}
}
