/*
 * Shows campgrounds in a list under one of several modes (nearby, nearby on a map, recent,
 * favorites, keyword search, map list) and sends taps to details, reservation, map and filter
 * screens. InitializeData picks the mode from saved state or Arguments and loads rows into
 * _lCampgrounds, which OnCreate wraps in a CampListAdapter. Later, background searches, filter
 * changes, location updates and UpdateListItems replace or mark those rows, push them into the
 * adapter and refresh the empty label on the UI thread. _bInitialized and the filter and location
 * subscriptions are set on resume or load and undone in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Xml.Linq;

using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Support.V4.App;
using Android.Text;
using Android.Views.InputMethods;
using static Android.Gms.Analytics.HitBuilders;

using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Services;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Android.Gms.Analytics;
using Renvedor.Mobile.Business;

using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// Implements the adapter's reserve-button callback, so list rows can open a reservation page
    /// through this fragment.
    /// </summary>
    public class CampListFragment : ListFragmentBase, CampListAdapter.OnReserveButtonClick
    {
        /// <summary>
        /// Current rows. The adapter, the long-click and item-click handlers and the nearest-row
        /// search all index into this list, so it must be replaced together with the adapter's
        /// items to keep positions aligned.
        /// </summary>
        private List<Campground>  _lCampgrounds = new List<Campground>();
        /// <summary>
        /// Search radius for nearby queries, in whatever unit _dtDistanceType holds, so 250 means
        /// 250 miles or 250 kilometres.
        /// </summary>
        private int _iNearbyDistance = 250;
        /// <summary>
        /// Null until set through ListType, Arguments or saved state. The ListType getter falls
        /// back to Nearby without storing it.
        /// </summary>
        private ListTypes? _ltListType;

        /// <summary>
        /// Map centre passed in the Arguments bundle as Latitude, Longitude and Zoom. Zero means
        /// none was given, and both the nearby load and OnCreate treat a zero latitude that way.
        /// </summary>
        private double _dLatitude = 0;
        private double _dLongitude = 0;
        private float _fZoom = 0;

        private CampListAdapter _oAdapter;
        /// <summary>
        /// Set by OnCreate so that the first OnResume after creation skips reloading data
        /// InitializeData has just loaded. OnResume clears it so later resumes do reload.
        /// </summary>
        private bool _bDataHasBeenUpdated = false;
        private TextView _tvEmpty;
        private TextView _tvResults;
        /// <summary>
        /// Text the empty label shows when the list has no rows. Each mode and each search sets its
        /// own message before the label is refreshed.
        /// </summary>
        private string _sNoResultsText = "";
        private Button _btnFilter;

        /// <summary>
        /// Unit for nearby queries and for the adapter's distances. The constructor switches it to
        /// kilometres when the user's preference is metric.
        /// </summary>
        private DistanceType _dtDistanceType = DistanceType.Miles;
        private View _vView;
        private AutoCompleteTextView _etKeywords;
        private AutoCompleteTextView _tvAutoKeywords;
        private ImageButton _btnSearch;
        private ProgressBar _pbProgressBar;
        /// <summary>
        /// Per-instance flag, so the keyboard is forced open only the first time this fragment
        /// builds its Find view.
        /// </summary>
        private bool _bIsFirstLoad = true;

        /// <summary>
        /// Last search location whose campgrounds are listed. Outside the nearby modes the map
        /// button centres the map on it. It is cleared when a search returns campgrounds without a
        /// location.
        /// </summary>
        private SearchLocation _slLocation;

        /// <summary>
        /// Kept so that UnsubscribeToUpdates can remove the exact delegate SubscribeToUpdates
        /// added.
        /// </summary>
        private EventHandler<UpdatingEventArgs> _ueaLocationSerivceUpdateHandler;
        /// <summary>
        /// Checked under _oLocker in SubscribeToUpdates, so the location handler is attached at
        /// most once at a time.
        /// </summary>
        protected bool _bSubscribed;
        protected object _oLocker = new object();
        /// <summary>
        /// On each edit, TextChanged shifts the current term into this field, so it holds the text
        /// from before the latest change. It is sent as part of the autocomplete analytics label.
        /// </summary>
        protected string _sPreviousSearchTerm = "";
        protected string _sCurrentSearchTerm = "";

        /// <summary>
        /// Static, so a filter dialog opened by one instance can be re-subscribed by whichever
        /// instance resumes next. It is cleared after a filter change is handled.
        /// </summary>
        public static CampFilterDialog _cidItemDialog;
        /// <summary>
        /// True between OnCreateView or OnResume and OnPause. UpdateListItems ignores calls while
        /// it is false.
        /// </summary>
        public bool _bInitialized;

        /// <summary>
        /// Reference point handed to the adapter together with DisplayPositionType. It is saved,
        /// restored and passed to the map fragment along with that type.
        /// </summary>
        public Position DisplayPosition { get; set; }
        public DisplayPositionTypes DisplayPositionType;

        /// <summary>
        /// Display mode. InitializeData picks the title, data source and empty text from it, and
        /// OnCreateView picks which controls show.
        /// </summary>
        public enum ListTypes
        {
            Nearby,
            NearbyMap,
            Recent,
            Find,
            Favorite,
            MapList,
        }

        /// <summary>
        /// Tells the adapter what DisplayPosition refers to: Current is the device location, Search
        /// is a chosen search location, and NoLocation is a search that matched campgrounds without
        /// a place.
        /// </summary>
        public enum DisplayPositionTypes
        {
            Current,
            Search,
            Campground,
            NoLocation
        }

        /// <summary>
        /// Reading never returns null: an unset mode reads as Nearby, but the field stays unset so
        /// that InitializeData can still fill it.
        /// </summary>
        public ListTypes ListType
        {
            get
            {
                if (!this._ltListType.HasValue)
                {
                    return ListTypes.Nearby;
                }

                return this._ltListType.Value;
            }

            set
            {
                this._ltListType = value;
            }
        }

        public CampListAdapter CampListAdapter
        {
            get
            {
                return this._oAdapter;
            }
        }

        /// <summary>
        /// Reads the content profile once to choose the distance unit. Without available
        /// preferences the unit stays miles.
        /// </summary>
        public CampListFragment()
        {
            ContentProfile profile = new ContentProfileFactory().Construct();
            this._dtDistanceType = DistanceType.Miles;
            if (profile.IsPreferencesAvailable)
            {
                // Hands the profile to the preferences store before reading the user's preferences
                // from it.
                App.Current.Preferences.UpdateContentProfile(profile);
                if (App.Current.Preferences.GetUserPreferences().Unit == UserPreference.Units.Metric)
                {
                    this._dtDistanceType = DistanceType.Kilometers;
                }
            }
        }

        /// <summary>
        /// Replaces the rows from outside (OnNearbyLocationChanged uses it). In the map modes it
        /// then scrolls to the row for the current map centre, and pCurrentPosition is the point
        /// distances are measured from when no row matches that centre. Calls made before the view
        /// is ready or after OnPause are dropped, not queued.
        /// </summary>
        public void UpdateListItems(List<Campground> lCampgrounds, Position pCurrentPosition)
        {
            if (this._bInitialized && this._oAdapter != null)
            {
                // The adapter's items change on the calling thread, while the redraw and the empty
                // label are posted to the UI thread.
                this._oAdapter.UpdateListType(this.ListType);
                this._oAdapter.UpdateItems(lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
                this._lCampgrounds = lCampgrounds;

                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        this._oAdapter.NotifyDataSetChanged();

                        if (this._tvEmpty != null)
                        {
                            if (this._lCampgrounds != null && this._lCampgrounds.Count > 0)
                            {
                                this._tvEmpty.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                this._tvEmpty.Visibility = ViewStates.Visible;
                                this._tvEmpty.Text = this._sNoResultsText;
                            }
                        }
                    });
                }

                // Compares the field directly, so an unset mode matches neither map type here even
                // though ListType would read it as Nearby.
                if (this._ltListType == ListTypes.MapList || this._ltListType == ListTypes.NearbyMap)
                {
                    if (pCurrentPosition != null)
                    {
                        int iPosition = 0;
                        int iNearestPosition = 0;
                        bool bFoundPosition = false;

                        // Starting bound in miles. A row farther than 10000 miles from
                        // pCurrentPosition can never be chosen, which leaves the selection at row
                        // 0.
                        double dNearestDistance = 10000;
                        Haversine oHaversine = new Haversine();

                        foreach (Campground cCampground in this._lCampgrounds)
                        {
                            // Rows are matched on coordinates formatted to at most two decimals.
                            // For example, 45.123 and 45.1249 both give "45.12" and count as the
                            // same place. The first match wins and stops the scan.
                            if (Convert.ToDouble(cCampground.Latitude).ToString("0.##") == this._dLatitude.ToString("0.##"))
                            {
                                if (Convert.ToDouble(cCampground.Longitude).ToString("0.##") == this._dLongitude.ToString("0.##"))
                                {
                                    bFoundPosition = true;
                                    iNearestPosition = iPosition;
                                    break;
                                }
                            }

                            // Without an exact match, the row closest by haversine distance is
                            // kept. Ties keep the earlier row because the test is strictly less
                            // than.
                            if (!bFoundPosition)
                            {
                                Position pPosition = new Position()
                                {
                                    Latitude = Convert.ToDouble(cCampground.Latitude),
                                    Longitude = Convert.ToDouble(cCampground.Longitude)
                                };

                                // Distances here are always in miles, whatever the user's unit, so
                                // the 10000 bound is in miles too.
                                double dDistance = oHaversine.Distance(pCurrentPosition, pPosition, DistanceType.Miles);
                                if (dDistance < dNearestDistance)
                                {
                                    dNearestDistance = dDistance;
                                    iNearestPosition = iPosition;
                                }
                            }

                            iPosition++;
                        }

                        if (this.ListView != null)
                        {
                            // Posting to the ListView queues the scroll behind work already posted
                            // to the UI thread, such as the NotifyDataSetChanged block above when
                            // this method runs off that thread.
                            this.ListView.Post(() =>
                            {
                                if (this.Activity != null)
                                {
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        this.ListView.SetSelection(iNearestPosition);
                                    });
                                }
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the mode, rows and display position as strings under the same keys InitializeData
        /// reads back. The position type is saved only when a position exists, so a restore without
        /// a position keeps the default type.
        /// </summary>
        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // The mode is stored by enum name, and InitializeData parses it back ignoring case.
            bOutState.PutString("ListType", this._ltListType.Value.ToString());

            string sJsonCampgrounds = SerializationHelper.SerializeObject(this._lCampgrounds);
            bOutState.PutString("Campgrounds", sJsonCampgrounds);

            if (this.DisplayPosition != null)
            {
                string sJsonDisplayPosition = SerializationHelper.SerializeObject(this.DisplayPosition);
                bOutState.PutString("DisplayPosition", sJsonDisplayPosition);

                string sJsonDisplayPositonType = SerializationHelper.SerializeObject(this.DisplayPositionType);
                bOutState.PutString("DisplayPositionType", sJsonDisplayPositonType);
            }

            base.OnSaveInstanceState(bOutState);
        }

        /// <summary>
        /// Has two paths. With saved state it only restores what OnSaveInstanceState wrote and
        /// loads nothing. Without it, the mode and display position come from Arguments and the
        /// rows are loaded for that mode. OnResume also calls it with null, so the second path runs
        /// again on every later resume.
        /// </summary>
        private void InitializeData(Bundle bSavedInstanceState)
        {
            if (bSavedInstanceState != null)
            {
                // A mode already set through ListType wins over the saved one. An unreadable saved
                // value falls back to Nearby.
                if (!this._ltListType.HasValue)
                {
                    ListTypes _ltType = ListTypes.Nearby;
                    // Passing true ignores case. A missing key gives null, which fails the parse
                    // and leads to Nearby.
                    if (!Enum.TryParse(bSavedInstanceState.GetString("ListType"), true, out _ltType))
                    {
                        this._ltListType = ListTypes.Nearby;
                    }
                    else
                    {
                        this._ltListType = _ltType;
                    }
                }

                string sJsonCampgrounds = bSavedInstanceState.GetString("Campgrounds");
                if (!string.IsNullOrEmpty(sJsonCampgrounds))
                {
                    this._lCampgrounds = SerializationHelper.DeserializeObject<List<Campground>>(sJsonCampgrounds);
                }

                string sJsonDisplayPosition = bSavedInstanceState.GetString("DisplayPosition");
                if (!string.IsNullOrEmpty(sJsonDisplayPosition))
                {
                    this.DisplayPosition = SerializationHelper.DeserializeObject<Position>(sJsonDisplayPosition);
                }

                string sJsonDisplayPositionType = bSavedInstanceState.GetString("DisplayPositionType");
                if (!string.IsNullOrEmpty(sJsonDisplayPositionType))
                {
                    this.DisplayPositionType = SerializationHelper.DeserializeObject<DisplayPositionTypes>(sJsonDisplayPositionType);
                }
            }
            else
            {
                // Without Arguments, a mode set through ListType stays, and an unset one becomes
                // Nearby further down.
                ListTypes _ltType = ListTypes.Nearby;

                if (this.Arguments != null)
                {
                    // Unlike the restore path, this parse is case-sensitive, so "recent" falls
                    // back to Nearby while "Recent" works.
                    if (this.Arguments.GetString("ListType") != null && Enum.TryParse(this.Arguments.GetString("ListType"), out _ltType))
                    {
                        this._ltListType = _ltType;
                    }
                    else
                    {
                        this._ltListType = ListTypes.Nearby;
                    }

                    string sJsonDisplayPosition = this.Arguments.GetString("DisplayPosition");
                    if (!string.IsNullOrEmpty(sJsonDisplayPosition))
                    {
                        this.DisplayPosition = SerializationHelper.DeserializeObject<Position>(sJsonDisplayPosition);
                    }

                    string sJsonDisplayPositionType = this.Arguments.GetString("DisplayPositionType");
                    if (!string.IsNullOrEmpty(sJsonDisplayPositionType))
                    {
                        this.DisplayPositionType = SerializationHelper.DeserializeObject<DisplayPositionTypes>(sJsonDisplayPositionType);
                    }
                }

                // Default message, replaced below by a mode-specific one when data is available.
                this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResults);

                // Assume first time loading view, set to Nearby list
                if (!this._ltListType.HasValue)
                {
                    this._ltListType = ListTypes.Nearby;
                }

                ContentProfile profile = new ContentProfileFactory().Construct();
                // Rows are loaded only when the content profile reports data available. Otherwise
                // the list keeps what it had, which on a first load is empty.
                if (profile.IsDataAvailable)
                {
                    CampgroundsBLL cbCampgrounds = new CampgroundsBLL(profile);
                    // MapList only gets its empty text in this method and loads no rows here.
                    if (this._ltListType == ListTypes.MapList)
                    {
                        this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsMapList);
                    }

                    if (this._ltListType == ListTypes.Nearby || this._ltListType == ListTypes.NearbyMap)
                    {
                        this.Activity.SetTitle(Resource.String.text_applicationCampListNearbyTitle);

                        // Plain Nearby always measures from the device location. NearbyMap keeps a
                        // position passed in Arguments and falls back to the device location only
                        // when none came.
                        if (this._ltListType == ListTypes.Nearby || this.DisplayPosition == null)
                        {
                            if (App.Current.LocationService != null)
                            {
                                if (App.Current.LocationService.Location != null)
                                {
                                    this.DisplayPosition = new Position();
                                    this.DisplayPosition.Latitude = App.Current.LocationService.Location.Latitude;
                                    this.DisplayPosition.Longitude = App.Current.LocationService.Location.Longitude;

                                    this.DisplayPositionType = DisplayPositionTypes.Current;
                                }
                            }
                        }

                        this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsNearby);

                        // Check Bundle for Latitude and Longitude, if Map was used on detail, use its latitude and longitude
                        // Otherwise use the GPS position
                        if (this.Arguments != null)
                        {
                            // Bundle getters return 0 for missing keys, so a call without map
                            // coordinates leaves these at 0 and the device location is used below.
                            this._dLatitude = this.Arguments.GetDouble("Latitude");
                            this._dLongitude = this.Arguments.GetDouble("Longitude");
                            this._fZoom = this.Arguments.GetFloat("Zoom");
                        }

                        Position pPosition = new Position();
                        // Only the latitude is tested, so a passed point with latitude exactly 0
                        // is treated as no point and the device location is used instead.
                        if (this._dLatitude != 0)
                        {
                            pPosition.Latitude = this._dLatitude;
                            pPosition.Longitude = this._dLongitude;

                            // The active campground filter, if any, is passed to the nearby query.
                            if (App.Current.CampgroundFilter != null)
                            {
                                this._lCampgrounds = cbCampgrounds.GetNearbyCampgrounds(pPosition, this._dtDistanceType, this._iNearbyDistance, false, App.Current.CampgroundFilter);
                            }
                            else
                            {
                                this._lCampgrounds = cbCampgrounds.GetNearbyCampgrounds(pPosition, this._dtDistanceType, this._iNearbyDistance, false);
                            }
                        }
                        else
                        {
                            // When the device has no fix yet, the list stays empty and the empty
                            // text asks for a location. SubscribeToUpdates then waits for the
                            // first fix and reloads through OnNearbyLocationChanged.
                            if (App.Current.IsInitialized && App.Current.LocationService.Location != null)
                            {
                                pPosition.Latitude = App.Current.LocationService.Location.Latitude;
                                pPosition.Longitude = App.Current.LocationService.Location.Longitude;

                                if (App.Current.CampgroundFilter != null)
                                {
                                    this._lCampgrounds = cbCampgrounds.GetNearbyCampgrounds(pPosition, this._dtDistanceType, this._iNearbyDistance, false, App.Current.CampgroundFilter);
                                }
                                else
                                {
                                    this._lCampgrounds = cbCampgrounds.GetNearbyCampgrounds(pPosition, this._dtDistanceType, this._iNearbyDistance, false);
                                }
                            }
                            else
                            {
                                this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsNearbyLocation);
                                SubscribeToUpdates();
                            }
                        }
                    }
                    else if (this._ltListType == ListTypes.Favorite)
                    {
                        this.Activity.SetTitle(Resource.String.text_applicationCampListFavoritesTitle);

                        // Retrieve Favorite Campground IDs from the profile
                        if (profile.IsPreferencesAvailable)
                        {
                            App.Current.Preferences.UpdateContentProfile(profile);
                            List<FavoriteCampground> lFavorites = App.Current.Preferences.GetFavoriteCampgrounds();

                            // Keeps every campground whose numeric ID appears among the favorites,
                            // in the order GetCampgrounds returns them rather than the order
                            // favorites were added. CampgroundID must convert to an int, or
                            // Convert.ToInt32 throws.
                            List<Campground> lCampgrounds =
                                cbCampgrounds
                                .GetCampgrounds()
                                .Where(p => lFavorites.Any(p2 => p2.CampgroundID == Convert.ToInt32(p.CampgroundID)))
                                .ToList();

                            if (lCampgrounds != null)
                            {
                                this._lCampgrounds = lCampgrounds;
                            }
                        }

                        // Favorites reuse the map-list empty message.
                        this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsMapList);
                    }
                    else if (this._ltListType == ListTypes.Recent)
                    {
                        this.Activity.SetTitle(Resource.String.text_applicationCampListRecentTitle);

                        if (profile.IsPreferencesAvailable)
                        {
                            App.Current.Preferences.UpdateContentProfile(profile);
                            List<RecentCampground> lRecents = App.Current.Preferences.GetRecentCampgrounds();

                            // Walks the recents list so rows keep their recent order. IDs with no
                            // matching campground are skipped, and a duplicate entry in the
                            // recents list shows that campground twice.
                            List<Campground> lCampgrounds = cbCampgrounds.GetCampgrounds();
                            List<Campground> lRecentCampgrounds = new List<Campground>();

                            foreach (RecentCampground rcCampground in lRecents)
                            {
                                Campground cCampground = lCampgrounds.Find(c => Convert.ToInt32(c.CampgroundID) == rcCampground.CampgroundID);
                                if (cCampground != null)
                                {
                                    lRecentCampgrounds.Add(cCampground);
                                }
                            }

                            if (lRecentCampgrounds != null)
                            {
                                this._lCampgrounds = lRecentCampgrounds;
                            }
                        }

                        this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsRecent);
                    }
                    else if (this._ltListType == ListTypes.Find)
                    {
                        // Search starts with no rows and an empty message, so the empty label
                        // shows nothing until a search runs.
                        this.Activity.SetTitle(Resource.String.text_applicationCampListSearchTitle);
                        this._sNoResultsText = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the data, then builds the adapter. OnCreate runs before OnCreateView, so the
        /// adapter exists by the time the view and its handlers use it.
        /// </summary>
        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            this.InitializeData(bSavedInstanceState);
            // Marks the data as fresh so the OnResume that follows doesn't reload it.
            this._bDataHasBeenUpdated = true;
            // Copy of the mode used only for the adapter; the fragment's own mode is left
            // unchanged.
            ListTypes ltListType = this._ltListType.Value;

            // When a map centre was passed and both its rounded latitude and longitude differ from
            // the device location, the adapter is told MapList instead. For example, a centre at
            // 40.71,-74.01 with the device at 34.05,-118.24 gives MapList, while a centre matching
            // the device in either coordinate keeps the original mode.
            if (this._dLatitude != 0 && this._dLongitude != 0)
            {
                if (App.Current.LocationService.Location != null)
                {
                    if (App.Current.LocationService.Location.Latitude.ToString("0.##") != this._dLatitude.ToString("0.##"))
                    {
                        if (App.Current.LocationService.Location.Longitude.ToString("0.##") != this._dLongitude.ToString("0.##"))
                        {
                            ltListType = ListTypes.MapList;
                        }
                    }
                }
            }

            // The adapter gets the rows, mode, unit and display position. Later changes reach it
            // through UpdateItems.
            this._oAdapter = new CampListAdapter(this, this.Activity, this._lCampgrounds, ltListType, this._dtDistanceType, this.DisplayPosition, this.DisplayPositionType);
            this.ListAdapter = this._oAdapter;

            // Keeps the keyboard from opening on its own when this screen shows.
            this.Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// Reloads on every resume except the first after OnCreate and re-attaches the filter
        /// handler. In the map modes it also scrolls to the row nearest the passed map centre.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (!this._bDataHasBeenUpdated)
            {
                // Runs the fresh-data path of InitializeData, so rows are rebuilt from the current
                // data and filter rather than restored.
                this.InitializeData(null);

                this._oAdapter.UpdateItems(this._lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
                this._oAdapter.NotifyDataSetChanged();

                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        if (this._tvEmpty != null)
                        {
                            if (this._lCampgrounds != null && this._lCampgrounds.Count > 0)
                            {
                                this._tvEmpty.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                this._tvEmpty.Visibility = ViewStates.Visible;
                                this._tvEmpty.Text = this._sNoResultsText;
                            }
                        }
                    });
                }
            }

            // The static dialog may have been opened before a pause. Subscribing here pairs with
            // the removal in OnPause.
            if (CampListFragment._cidItemDialog != null)
            {
                CampListFragment._cidItemDialog.OnFilterChanged += cidItemDialog_OnFilterChanged;
            }

            this._bDataHasBeenUpdated = false;

            this.Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            // Same nearest-row search as in UpdateListItems, but the passed map centre is both the
            // match target and the distance origin. It runs only when that centre has nonzero
            // coordinates.
            if (this._ltListType == ListTypes.MapList || this._ltListType == ListTypes.NearbyMap)
            {
                if (this._dLatitude != 0 && this._dLongitude != 0)
                {
                    int iPosition = 0;
                    int iNearestPosition = 0;
                    bool bFoundPosition = false;

                    double dNearestDistance = 10000;
                    Haversine oHaversine = new Haversine();

                    Position pCurrentPosition = new Position()
                    {
                        Latitude = this._dLatitude,
                        Longitude = this._dLongitude
                    };

                    foreach (Campground cCampground in this._lCampgrounds)
                    {
                        if (Convert.ToDouble(cCampground.Latitude).ToString("0.##") == this._dLatitude.ToString("0.##"))
                        {
                            if (Convert.ToDouble(cCampground.Longitude).ToString("0.##") == this._dLongitude.ToString("0.##"))
                            {
                                bFoundPosition = true;
                                iNearestPosition = iPosition;
                                break;
                            }
                        }

                        if (!bFoundPosition)
                        {
                            Position pPosition = new Position()
                            {
                                Latitude = Convert.ToDouble(cCampground.Latitude),
                                Longitude = Convert.ToDouble(cCampground.Longitude)
                            };

                            double dDistance = oHaversine.Distance(pCurrentPosition, pPosition, DistanceType.Miles);
                            if (dDistance < dNearestDistance)
                            {
                                dNearestDistance = dDistance;
                                iNearestPosition = iPosition;
                            }
                        }

                        iPosition++;
                    }

                    if (this.ListView != null)
                    {
                        this.ListView.Post(() =>
                        {
                            if (this.Activity != null)
                            {
                                this.Activity.RunOnUiThread(() =>
                                {
                                    this.ListView.SetSelection(iNearestPosition);
                                });
                            }
                        });
                    }
                }
            }
            else if (this._ltListType == ListTypes.Find)
            {
                // Closes any autocomplete list left open from before the pause.
                if (this._etKeywords != null)
                {
                    this._etKeywords.DismissDropDown();
                }
            }

            this._bInitialized = true;
        }

        /// <summary>
        /// Undoes OnResume: hides the keyboard in search mode, detaches the filter and location
        /// handlers, and marks the fragment uninitialised so that UpdateListItems stops applying
        /// changes.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (this._ltListType.HasValue)
            {
                if (this._ltListType == ListTypes.Find)
                {
                    InputMethodManager immManager = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
                    immManager.HideSoftInputFromWindow(this.Activity.Window.DecorView.WindowToken, 0);
                }
            }

            if (CampListFragment._cidItemDialog != null)
            {
                CampListFragment._cidItemDialog.OnFilterChanged -= cidItemDialog_OnFilterChanged;
            }

            this.UnsubscribeToUpdates();

            this._bInitialized = false;
        }

        /// <summary>
        /// Toggles the favorite status of the long-pressed row and shows a toast saying whether it
        /// was added or removed. e.Position indexes _lCampgrounds directly, so this list must be
        /// the one the adapter shows.
        /// </summary>
        private void ItemLong_OnClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            Campground cCampground = _lCampgrounds[e.Position];
            if (App.Current.Preferences.FavoriteExists(Convert.ToInt32(cCampground.CampgroundID)))
            {
                App.Current.Preferences.DeleteFavoriteCampground(Convert.ToInt32(cCampground.CampgroundID));
                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(this.Activity.ApplicationContext, this.GetString(Resource.String.text_fragmentCampListRemoveFavoritesLayout), ToastLength.Short).Show();
                    });
                }
            }
            else
            {
                App.Current.Preferences.AddFavoriteCampground(Convert.ToInt32(cCampground.CampgroundID));
                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(this.Activity.ApplicationContext, this.GetString(Resource.String.text_fragmentCampListAddFavoritesLayout), ToastLength.Short).Show();
                    });
                }
            }

            // Asks the list to refresh its drawable state; row content is not rebound here.
            this.ListView.RefreshDrawableState();
        }

        /// <summary>
        /// Builds the view and wires every control. All modes share one layout, and each block
        /// below shows, hides or enables controls by mode.
        /// </summary>
        public override Android.Views.View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vView = iInflater.Inflate(Resource.Layout.FragmentCampList, vgContainer, false);
            // A visible SecondaryFrame in the hosting activity means a dual-pane layout. That
            // decides whether details and maps open beside the list or replace it.
            View vTemp = this.Activity.FindViewById(Resource.Id.SecondaryFrame);
            this.IsDualPane = ((vTemp != null) && (vTemp.Visibility == ViewStates.Visible));
           
            this._tvEmpty = vView.FindViewById<TextView>(Resource.Id.tvEmpty);
            this._tvResults = vView.FindViewById<TextView>(Resource.Id.tvResults);
            this._etKeywords = vView.FindViewById<AutoCompleteTextView>(Resource.Id.etKeywords);
            this._btnSearch = vView.FindViewById<ImageButton>(Resource.Id.btnSearch);
            this._pbProgressBar = (ProgressBar)vView.FindViewById(Resource.Id.pbProgress);

            if (this._ltListType.HasValue)
            {
                // In dual pane, Nearby and MapList lists register with MainActivity through
                // AttachThis.
                if (this._ltListType.Value == ListTypes.Nearby || this._ltListType == ListTypes.MapList)
                {
                    MainActivity maHome = this.Activity as MainActivity;
                    if (maHome != null)
                    {
                        if (this.IsDualPane)
                        {
                            maHome.AttachThis(this);
                        }
                    }
                }
            }
            if (this.Activity != null)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    if (this._tvEmpty != null)
                    {
                        if (this._lCampgrounds != null && this._lCampgrounds.Count > 0)
                        {
                            this._tvEmpty.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            this._tvEmpty.Visibility = ViewStates.Visible;
                            this._tvEmpty.Text = this._sNoResultsText;
                        }
                    }

                    if (this._tvResults != null)
                    {
                        // The results label stays visible only in the two nearby modes.
                        if (this._ltListType != ListTypes.Nearby && (this._ltListType != ListTypes.NearbyMap))
                        {
                            this._tvResults.Visibility = ViewStates.Gone;
                        }
                    }
                });
            }

            LinearLayout llLayout = vView.FindViewById<LinearLayout>(Resource.Id.llFind);
            if (llLayout != null)
            {
                if (this._ltListType == ListTypes.Find)
                {


                    // The keyboard manager is captured by every search handler below.
                    InputMethodManager immManager = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);

                    this._etKeywords = vView.FindViewById<AutoCompleteTextView>(Resource.Id.etKeywords);

                    if (this._etKeywords != null)
                    {
                                       this._etKeywords.DismissDropDown();

                    // The first load forces the keyboard open for typing. Later rebuilds of this
                    // instance's view keep it hidden.
                    if (this._bIsFirstLoad)
                    {
                        this._bIsFirstLoad = false;
                        immManager.ShowSoftInput(vView, ShowFlags.Forced);
                        immManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
                    }
                    else
                    {
                        this.Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                    }

                    // Done on the soft keyboard and Enter on key-down both run the same search and
                    // hide the keyboard. Other actions are left unhandled and get their default
                    // behaviour.
                    this._etKeywords.EditorAction += (sender, e) =>
                    {
                        e.Handled = false;
                        if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                        {
                            this._etKeywords.DismissDropDown();

                            this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsFind);
                            this.CampgroundSearch();

                            immManager.HideSoftInputFromWindow(this.Activity.Window.DecorView.WindowToken, 0);
                            e.Handled = true;
                        }
                    };

                    this._etKeywords.KeyPress += (sender, e) =>
                    {
                        e.Handled = false;
                        if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                        {
                            this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsFind);
                            this.CampgroundSearch();

                            immManager.HideSoftInputFromWindow(this.Activity.Window.DecorView.WindowToken, 0);
                            e.Handled = true;
                        }
                    };

                    // Suggestions are every campground name read from the XML file. A threshold of
                    // 1 shows them after the first typed character.
                    List<string> lCampgroundNames = this.GetCampgroundNames();

                    ArrayAdapter<string> aAdapaterCampgroundNames = new ArrayAdapter<string>(this.Activity, Android.Resource.Layout.SimpleDropDownItem1Line, lCampgroundNames);
                    this._etKeywords.Threshold = 1;
                    this._etKeywords.Adapter = aAdapaterCampgroundNames;

                    // Keeps the last two texts so analytics can record what was in the field
                    // before its latest change.
                    this._etKeywords.TextChanged += (a, c) =>
                    {
                        this._sPreviousSearchTerm = this._sCurrentSearchTerm;
                        this._sCurrentSearchTerm = this._etKeywords.Text;
                    };

                    // Picking a suggestion opens the details when the name maps to exactly one
                    // campground ID. A name shared by several campgrounds, or found under none,
                    // falls back to a keyword search.
                    this._etKeywords.ItemClick += (sender, e) =>
                    {
                        this._etKeywords.DismissDropDown();

                        List<int> lCampgroundIDs = this.GetCampgroundID(this._etKeywords.Text);
                        if (lCampgroundIDs.Count == 1)
                        {
                            try
                            {
                                // The label joins the field's text with the term it held before
                                // its latest change.
                                App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory(this._ltListType.Value.ToString())
                                    .SetAction("Button Click: Autocomplete Item")
                                    .SetLabel(this._etKeywords.Text + ": " + this._sPreviousSearchTerm)
                                    .Build());
                            }
                            catch (Exception)
                            {
                                throw;
                            }

                            // The chosen campground's details replace this list through
                            // LoadFragment.
                            Fragment fTemp = new CampDetailsFragment(lCampgroundIDs[0]);
                            this.LoadFragment(fTemp);
                        }
                        else
                        {
                            this.SearchClick(immManager);
                        }
                    };
                    }

                    // Only Find shows the search row. Its button runs the same path as picking a
                    // suggestion that doesn't match exactly one ID.
                    llLayout.Visibility = ViewStates.Visible;

                    if (this._btnSearch != null)
                    {
                        this._btnSearch.Click += (a, c) =>
                        {
                            this.SearchClick(immManager);
                        };
                    }
                }
                else
                {
                    llLayout.Visibility = ViewStates.Gone;
                }
            }

            // In dual pane the map has its own pane, so the button is hidden. Otherwise it opens a
            // map fragment.
            Button btnMap = vView.FindViewById<Button>(Resource.Id.btnMap);
            if (btnMap != null)
            {
                if (this.IsDualPane)
                {
                    btnMap.Visibility = ViewStates.Gone;
                }
                else
                {
                    btnMap.Visibility = ViewStates.Visible;
                    btnMap.Click += (a, c) =>
                    {
                        CampMapFragment fTemp = new CampMapFragment();

                        Bundle bundle = new Bundle();
                        // Nearby modes pass the stored map centre and zoom, which are 0 when the
                        // list was built from the device location, plus the display position.
                        // Other modes pass the last search location only when both its coordinates
                        // are nonzero; otherwise the map opens without arguments.
                        if (this._ltListType == ListTypes.Nearby || this._ltListType == ListTypes.NearbyMap)
                        {
                            bundle.PutDouble("Latitude", this._dLatitude);
                            bundle.PutDouble("Longitude", this._dLongitude);
                            bundle.PutFloat("Zoom", this._fZoom);

                            if (this.DisplayPosition != null)
                            {
                                string sJsonDisplayPosition = SerializationHelper.SerializeObject(this.DisplayPosition);
                                bundle.PutString("DisplayPosition", sJsonDisplayPosition);

                                string sJsonDisplayPositonType = SerializationHelper.SerializeObject(this.DisplayPositionType);
                                bundle.PutString("DisplayPositionType", sJsonDisplayPositonType);
                            }

                            fTemp.Arguments = bundle;
                        }
                        else if (this._slLocation != null)
                        {
                            if (this._slLocation.Latitude != 0 && this._slLocation.Longitude != 0)
                            {
                                bundle.PutDouble("Latitude", this._slLocation.Latitude);
                                bundle.PutDouble("Longitude", this._slLocation.Longitude);

                                if (this.DisplayPosition != null)
                                {
                                    string sJsonDisplayPosition = SerializationHelper.SerializeObject(this.DisplayPosition);
                                    bundle.PutString("DisplayPosition", sJsonDisplayPosition);

                                    string sJsonDisplayPositonType = SerializationHelper.SerializeObject(this.DisplayPositionType);
                                    bundle.PutString("DisplayPositionType", sJsonDisplayPositonType);
                                }

                                fTemp.Arguments = bundle;
                            }
                        }

                        this.LoadFragment(fTemp);
                    };
                }
            }

            // The button for the current mode is disabled and shown selected. Tapping another
            // opens a fresh list fragment whose mode comes through the ListType argument that
            // InitializeData reads.
            Button btnRecent = vView.FindViewById<Button>(Resource.Id.btnRecent);
            if (btnRecent != null)
            {
                if (this._ltListType == ListTypes.Recent)
                {
                    btnRecent.Enabled = false;
                    btnRecent.Selected = true;
                }

                btnRecent.Click += (a, c) =>
                {
                    try
                    {
                        App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory(this._ltListType.Value.ToString())
                                    .SetAction("Button Click: Recent")
                                    .SetLabel(this._ltListType.Value.ToString() + " Screen")
                                    .Build());
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    CampListFragment fTemp = new CampListFragment();

                    Bundle bundle = new Bundle();
                    bundle.PutString("ListType", ListTypes.Recent.ToString());

                    fTemp.Arguments = bundle;

                    this.LoadMainFragment(fTemp);
                };
            }

            Button btnFavorite = vView.FindViewById<Button>(Resource.Id.btnFavorite);
            if (btnFavorite != null)
            {
                if (this._ltListType == ListTypes.Favorite)
                {
                    btnFavorite.Enabled = false;
                    btnFavorite.Selected = true;
                }

                btnFavorite.Click += (a, c) =>
                {
                    try
                    {
                        App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory(this._ltListType.Value.ToString())
                                    .SetAction("Button Click: Favorites")
                                    .SetLabel(this._ltListType.Value.ToString() + " Listings Screen")
                                    .Build());
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    CampListFragment fTemp = new CampListFragment();

                    Bundle bundle = new Bundle();
                    bundle.PutString("ListType", ListTypes.Favorite.ToString());

                    fTemp.Arguments = bundle;

                    this.LoadMainFragment(fTemp);
                };
            }

            // The filter button shows as selected while a global campground filter is set.
            this._btnFilter = vView.FindViewById<Button>(Resource.Id.btnFilter);
            if (this._btnFilter != null)
            {
                this._btnFilter.Visibility = ViewStates.Visible;
                if (App.Current.CampgroundFilter != null)
                {
                    if (this.Activity != null)
                    {
                            this.Activity.RunOnUiThread(() =>
                            {
                                this._btnFilter.Selected = true;
                            });
                    }
                }

                this._btnFilter.Click += (a, c) =>
                {
                    try
                    {
                        App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory(this._ltListType.Value.ToString())
                                    .SetAction("Button Click: Filter")
                                    .SetLabel(this._ltListType.Value.ToString() + " Listings Screen")
                                    .Build());
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // Each click creates a new dialog that replaces the static reference. This
                    // instance subscribes so that a change comes back to
                    // cidItemDialog_OnFilterChanged.
                    FragmentTransaction fTransaction = this.FragmentManager.BeginTransaction();
                    CampListFragment._cidItemDialog = new CampFilterDialog();
                    CampListFragment._cidItemDialog.OnFilterChanged += cidItemDialog_OnFilterChanged;
                    CampListFragment._cidItemDialog.Show(fTransaction, "CampFilterDialog");
                };
            }

            // Analytics screen name is the mode name, except that three modes get readable names.
            // For example, Find becomes "Search Listings" and Recent becomes "Recent Listings".
            string sScreenName = this._ltListType.ToString();
            if (this._ltListType.Value == ListTypes.NearbyMap)
            {
                sScreenName = "Nearby Map";
            }
            else if (this._ltListType.Value == ListTypes.Find)
            {
                sScreenName = "Search";
            }
            else if (this._ltListType.Value == ListTypes.MapList)
            {
                sScreenName = "Map";
            }
            this.AnalyticsScreenName = sScreenName + " Listings";

            // Marks the fragment ready so UpdateListItems starts applying changes.
            this._bInitialized = true;
            return vView;
        }

        /// <summary>
        /// Prepares the UI for a search and starts it. The search button stays disabled until
        /// CampgroundSearch's thread finishes, or is re-enabled here if starting the search throws.
        /// </summary>
        private void SearchClick(InputMethodManager immManager)
        {
            this._sNoResultsText = GetString(Resource.String.text_fragmentCampListNoResultsFind);
            immManager.HideSoftInputFromWindow(this._etKeywords.WindowToken, 0);
            if (this.Activity != null)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    if (this._tvEmpty != null)
                    {
                        this._tvEmpty.Visibility = ViewStates.Gone;
                    }
                    this._btnSearch.Enabled = false;
                });
            }

            try
            {
                this.CampgroundSearch();
            }
            catch (Exception)
            {
                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        this._btnSearch.Enabled = true;
                    });
                }
            }
        }

        /// <summary>
        /// Reads the campgrounds XML file on each call and returns the text of every element named
        /// name anywhere in it, sorted. Duplicate names stay in the list.
        /// </summary>
        public List<string> GetCampgroundNames()
        {
              List<string> lCampgroundList = new List<string>();

            try
            {
				ContentProfile cProfile = new ContentProfileFactory().Construct();

                using (StreamReader sr = new StreamReader(cProfile.CampgroundsXmlLocation))
                {
                    // OrderBy on strings uses the default, culture-aware string comparison.
                    lCampgroundList =
                                      XDocument.Load(sr)
                                      .Descendants("name")
                                      .OrderBy(name => name.Value)
                                      .Select(name => name.Value)
                                      .ToList();

                    sr.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return lCampgroundList;
        }

        /// <summary>
        /// Returns the id of each campground element whose name child equals the given text
        /// exactly; more than one ID means the name is shared. A matching element without an id
        /// child makes the int cast throw.
        /// </summary>
        public List<int> GetCampgroundID(string sCampgroundName)
        {
            List<int> lCampgroundList = new List<int>();

            try
            {
                ContentProfile cProfile = new ContentProfileFactory().Construct();

                using (StreamReader sr = new StreamReader(cProfile.CampgroundsXmlLocation))
                {
                    // The query is lazy and is enumerated after the reader closes. That works
                    // because XDocument.Load has already read the whole document into memory.
                    IEnumerable<int> ieCampgroundID =
                                      XDocument.Load(sr)
                                      .Descendants("campground")
                                      .Where(camp => (string)camp.Element("name") == sCampgroundName)
                                      .Select(camp => (int)camp.Element("id"));

                    sr.Close();

                    lCampgroundList = ieCampgroundID.ToList();

                }
            }
            catch (Exception)
            {
                throw;
            }

            return lCampgroundList;
        }

        /// <summary>
        /// The ListView exists only after the view is created, so the long-click handler is
        /// attached here rather than in OnCreate.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this.ListView.ItemLongClick += ItemLong_OnClick;
        }

        /// <summary>
        /// Runs a keyword search on a new thread and applies the result on the UI thread. Several
        /// candidate locations open a picker, one location lists its campgrounds, one campground
        /// opens its details, several campgrounds are listed, and nothing clears the list. When the
        /// field exists, the end block resets the progress bar, button and empty label, even for an
        /// empty keyword.
        /// </summary>
        private void CampgroundSearch()
        {
            new Thread(new ThreadStart(delegate
            {
                if (this._etKeywords != null)
                {
                    // The text is read once at the start, so typing during the search doesn't
                    // change it.
                    string sKeywords = this._etKeywords.Text;

                    if (!string.IsNullOrEmpty(sKeywords))
                    {
                        try 
                        {
                            App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory(this._ltListType.Value.ToString())
                                    .SetAction("Button Click: Search")
                                    .SetLabel(this._etKeywords.Text)
                                    .Build());
                        }
                        catch (Exception)
                        {
                            throw;
                        }

                        UserPreference uPreference = new UserPreference();
                        ContentProfile cpContentProfile = new ContentProfileFactory().Construct();

                        SearchBLL sBllSearch = new SearchBLL(new DeviceProfileFactory().Construct(), cpContentProfile);

                        List<Amenity> lAmenities = new List<Amenity>();
                        List<Accomodation> lAccomodations = new List<Accomodation>();

                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                if (this._pbProgressBar != null)
                                {
                                    this._pbProgressBar.Visibility = ViewStates.Visible;
                                }
                            });
                        }

                        // The global filter, if set, is passed to the search.
                        SearchResult srResults = sBllSearch.Search(sKeywords, App.Current.CampgroundFilter);
                        if (srResults != null)
                        {
                            // With more than one candidate location, the user picks one in a
                            // dialog. The list isn't changed here; sldDialog_OnSearchLocationClick
                            // applies the choice later.
                            if (srResults.SearchLocationList != null && srResults.SearchLocationList.Count > 1)
                            {
                                FragmentTransaction fTransaction = this.FragmentManager.BeginTransaction();
                                SearchLocationDialog sldDialog = new SearchLocationDialog();

                                string sJsonLocations = SerializationHelper.SerializeObject(srResults.SearchLocationList);
                                Bundle bundle = new Bundle();
                                bundle.PutString("SearchLocations", sJsonLocations);

                                sldDialog.Arguments = bundle;
                                sldDialog.Show(fTransaction, "SearchLocationDialog");
                                // The handler is attached after Show, and the choice arrives later
                                // through it.
                                sldDialog.OnSearchLocationClick += sldDialog_OnSearchLocationClick;
                            }
                            else if (srResults.SearchLocationList != null && srResults.SearchLocationList.Count == 1)
                            {
                                this.DisplayPosition = new Position()
                                {
                                    Latitude = srResults.SearchLocationList[0].Latitude,
                                    Longitude = srResults.SearchLocationList[0].Longitude
                                };
                                // A single location result measures from the place found, unless
                                // the result type is Campground, in which case no location is
                                // shown.
                                this.DisplayPositionType = DisplayPositionTypes.Search;

                                if (srResults.SearchResultType == SearchResult.SearchResultTypes.Campground)
                                {
                                    this.DisplayPositionType = DisplayPositionTypes.NoLocation;
                                }

                                if (srResults.Campgrounds != null && srResults.Campgrounds.Count > 0)
                                {
                                    if (this.Activity != null)
                                    {
                                        this.Activity.RunOnUiThread(() =>
                                        {
                                            // The adapter items and _lCampgrounds are both set
                                            // inside the UI-thread block, so they change together.
                                            this._oAdapter.UpdateItems(srResults.Campgrounds, this.DisplayPosition, this.DisplayPositionType);
                                            this._lCampgrounds = srResults.Campgrounds;
                                            this._oAdapter.NotifyDataSetChanged();
                                        });
                                    }

                                    this._slLocation = srResults.SearchLocationList[0];

                                    // In dual pane, a location with nonzero coordinates also opens
                                    // the map beside the list.
                                    if (srResults.SearchLocationList[0].Latitude != 0 && srResults.SearchLocationList[0].Longitude != 0 && this.IsDualPane)
                                    {
                                        CampMapFragment cpFragment = new CampMapFragment();
                                        Bundle bundle = new Bundle();

                                        bundle.PutDouble("Latitude", srResults.SearchLocationList[0].Latitude);
                                        bundle.PutDouble("Longitude", srResults.SearchLocationList[0].Longitude);

                                        cpFragment.Arguments = bundle;

                                        this.LoadSecondaryFragment(cpFragment);
                                    }
                                }
                                else
                                {
                                    // A location with no campgrounds clears both the rows and the
                                    // stored search location.
                                    this._slLocation = null;

                                    if (this.Activity != null)
                                    {
                                        this.Activity.RunOnUiThread(() =>
                                        {
                                            this._lCampgrounds = new List<Campground>();
                                            this._oAdapter.UpdateItems(this._lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
                                            this._oAdapter.NotifyDataSetChanged();
                                        });
                                    }
                                }
                            }
                            else if (srResults.Campgrounds != null && srResults.Campgrounds.Count == 1)
                            {
                                // No location but exactly one campground: dual pane lists it and
                                // shows its details beside it. Single pane jumps straight to the
                                // details and leaves the list as it was.
                                if (this.IsDualPane)
                                {
                                this.DisplayPositionType = DisplayPositionTypes.NoLocation;

                                this._slLocation = null;

                                    if (this.Activity != null)
                                    {
                                        this.Activity.RunOnUiThread(() =>
                                        {
                                            this._lCampgrounds = srResults.Campgrounds;
                                            this._oAdapter.UpdateItems(this._lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
                                            this._oAdapter.NotifyDataSetChanged();
                                        });
                                    }

                                    // The campground ID must convert to an int for the detail
                                    // fragment.
                                    Fragment fTempDetails = new CampDetailsFragment(Convert.ToInt32(srResults.Campgrounds[0].CampgroundID));
                                this.LoadSecondaryFragment(fTempDetails);
                            }
                                else
                                {
                                    Fragment fTempDetails = new CampDetailsFragment(Convert.ToInt32(srResults.Campgrounds[0].CampgroundID));
                                    this.LoadFragment(fTempDetails);
                                }
                            }
                            else if (srResults.Campgrounds != null && srResults.Campgrounds.Count > 0)
                            {
                                // Several campgrounds without a location are listed with no
                                // reference point, and dual pane resets the side pane to the logo.
                                this.DisplayPositionType = DisplayPositionTypes.NoLocation;

                                this._slLocation = null;

                                if (this.Activity != null)
                                {
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        this._lCampgrounds = srResults.Campgrounds;
                                        this._oAdapter.UpdateItems(this._lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
                                        this._oAdapter.NotifyDataSetChanged();
                                    });
                                }

                                if (this.IsDualPane)
                                {
                                    BlankLogoFragment blankFragment = new BlankLogoFragment();
                                    this.LoadSecondaryFragment(blankFragment);
                                }
                            }
                            else
                            {
                                this._slLocation = null;

                                if (this.Activity != null)
                                {
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        this._lCampgrounds = new List<Campground>();
                                        this._oAdapter.UpdateItems(this._lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
                                        this._oAdapter.NotifyDataSetChanged();
                                    });
                                }
                            }
                        }  
                     }

                        // Runs after every branch, so the spinner and button reset even while the
                        // location picker is still open.
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                if (this._pbProgressBar != null)
                                {
                                    this._btnSearch.Enabled = true;
                                    this._pbProgressBar.Visibility = ViewStates.Gone;
                                }

                                if (this._tvEmpty != null)
                                {
                                    if (this._lCampgrounds != null && this._lCampgrounds.Count > 0)
                                    {
                                        this._tvEmpty.Visibility = ViewStates.Gone;
                                    }
                                    else
                                    {
                                        this._tvEmpty.Visibility = ViewStates.Visible;
                                        this._tvEmpty.Text = this._sNoResultsText;
                                    }
                                }
                            });
                        }
                    }
            })).Start();
        }


        /// <summary>
        /// Called when the filter dialog reports a change. A set filter is applied to the current
        /// rows, and a cleared one resets IsFilterMatch on each row. In both cases the same list
        /// goes back to the adapter; rows aren't reloaded, so the filter acts only on what is
        /// listed now.
        /// </summary>
        void cidItemDialog_OnFilterChanged(object sender, EventArgs e)
        {
            if (App.Current.CampgroundFilter != null)
            {
                CampgroundFilterBLL cfCampgroundFilter = new CampgroundFilterBLL(new ContentProfileFactory().Construct());
                cfCampgroundFilter.FilterCampgrounds(this._lCampgrounds, App.Current.CampgroundFilter);
                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        this._btnFilter.Selected = true;
                    });
                }
            }
            else
            {
                // Resetting IsFilterMatch to null removes marks left by an earlier filter pass.
                foreach (Campground cItem in this._lCampgrounds)
                {
                    if (cItem.IsFilterMatch != null)
                    {
                        cItem.IsFilterMatch = null;
                    }
                }
                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        this._btnFilter.Selected = false;
                    });
                }
            }

            this._oAdapter.UpdateItems(this._lCampgrounds, this.DisplayPosition, this.DisplayPositionType);
            if (this.Activity != null)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    this._oAdapter.NotifyDataSetChanged();
                });
            }

            // MainActivity is notified as well when it hosts this fragment.
            MainActivity MainActivity = this.Activity as MainActivity;
            if (MainActivity != null)
            {
                MainActivity.OnFilterChanged();
            }

            // Clearing the static reference stops a later resume from re-subscribing to this
            // finished dialog.
            CampListFragment._cidItemDialog = null;
        }

        /// <summary>
        /// Applies the location picked in the search dialog. A location with campgrounds becomes
        /// the display position, replaces the rows and fills the search box with its name.
        /// _slLocation is stored even when the choice is null or has no campgrounds, and then only
        /// the empty label is refreshed.
        /// </summary>
        void sldDialog_OnSearchLocationClick(object sender, SearchLocationClickEventArgs e)
        {
            SearchLocation slLocation = e.SearchLocation;
            this._slLocation = slLocation;

            if (slLocation != null)
            {
                // A chosen location must carry a Campgrounds list; only a non-empty one changes
                // the rows.
                if (slLocation.Campgrounds.Count > 0)
                {
                    this.DisplayPosition = new Position()
                    {
                        Latitude = slLocation.Latitude,
                        Longitude = slLocation.Longitude
                    };
                    this.DisplayPositionType = DisplayPositionTypes.Search;

                    if (slLocation.Latitude != 0 && slLocation.Longitude != 0)
                    {
                        if (this.IsDualPane)
                        {
                            CampMapFragment cpFragment = new CampMapFragment();
                            Bundle bundle = new Bundle();

                            bundle.PutDouble("Latitude", slLocation.Latitude);
                            bundle.PutDouble("Longitude", slLocation.Longitude);

                            cpFragment.Arguments = bundle;

                            this.LoadSecondaryFragment(cpFragment);
                        }
                    }

                    this._lCampgrounds = slLocation.Campgrounds;
                    // The adapter gets a fresh position with the same coordinates and the Search
                    // type, matching DisplayPosition.
                    this._oAdapter.UpdateItems(this._lCampgrounds, new Position()
                    {
                        Latitude = slLocation.Latitude,
                        Longitude = slLocation.Longitude
                    }, DisplayPositionTypes.Search);

                    if (this.Activity != null)
                    {
                        this.Activity.RunOnUiThread(() =>
                        {
                            if (this._etKeywords != null)
                            {
                                // Writing the location name fires TextChanged, so the stored
                                // search terms follow it too.
                                this._etKeywords.Text = slLocation.Location;
                            }
                            this._oAdapter.NotifyDataSetChanged();
                        });
                    }
                }
            }

            if (this.Activity != null)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    if (this._tvEmpty != null)
                    {
                        if (this._lCampgrounds != null && this._lCampgrounds.Count > 0)
                        {
                            this._tvEmpty.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            this._tvEmpty.Visibility = ViewStates.Visible;
                            this._tvEmpty.Text = this._sNoResultsText;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Hides the keyboard, then opens details for the tapped row's campground, whose ID must
        /// convert to an int.
        /// </summary>
        public override void OnListItemClick(ListView lvListView, View vView, int iPosition, long lID)
        {
            InputMethodManager immManager = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
            immManager.HideSoftInputFromWindow(this.Activity.Window.DecorView.WindowToken, 0);

            // Create new fragment and transaction
            Fragment fDetails = new CampDetailsFragment(Convert.ToInt32(this._lCampgrounds[iPosition].CampgroundID));
            this.LoadFragment(fDetails);
        }

        /// <summary>
        /// Adapter callback that opens the reservation page for the given address in a fragment.
        /// </summary>
        public void OnReserveButtonClick(string sUrl)
        {
            Fragment fReserve = new CampReserveFragment(sUrl);
            this.LoadFragment(fReserve);
        }

        /// <summary>
        /// Rebuilds the nearby list around the device's current fix and makes that fix the display
        /// position. Without an initialised app or a fix, nothing changes.
        /// </summary>
        public void OnNearbyLocationChanged()
        {
            ContentProfile cpContentProfile = new ContentProfileFactory().Construct();
            if (cpContentProfile.IsDataAvailable)
            {
                List<Campground> lCampgrounds = null;
                CampgroundsBLL cbCampgrounds = new CampgroundsBLL(cpContentProfile);

                Position pDisplayPosition = new Position();
                if (App.Current.IsInitialized)
                {
                    if (App.Current.LocationService.Location != null)
                    {
                        this.DisplayPosition = new Position();
                        this.DisplayPosition.Latitude = App.Current.LocationService.Location.Latitude;
                        this.DisplayPosition.Longitude = App.Current.LocationService.Location.Longitude;

                        this.DisplayPositionType = DisplayPositionTypes.Current;

                        pDisplayPosition.Latitude = App.Current.LocationService.Location.Latitude;
                        pDisplayPosition.Longitude = App.Current.LocationService.Location.Longitude;

                        if (App.Current.CampgroundFilter != null)
                        {
                            lCampgrounds = cbCampgrounds.GetNearbyCampgrounds(pDisplayPosition, this._dtDistanceType, this._iNearbyDistance, false, App.Current.CampgroundFilter);
                        }
                        else
                        {
                            lCampgrounds = cbCampgrounds.GetNearbyCampgrounds(pDisplayPosition, this._dtDistanceType, this._iNearbyDistance, false);
                        }
                    }
                }

                if (lCampgrounds != null)
                {
                    // Only a completed query reaches UpdateListItems. pDisplayPosition holds the
                    // same fix as DisplayPosition and serves as the origin for its nearest-row
                    // search.
                    UpdateListItems(lCampgrounds, pDisplayPosition);
                }
            }
        }

        /// <summary>
        /// Attaches a one-shot location handler: the first update that comes with a location
        /// removes the handler and reloads the nearby list. The lock and flag stop repeated calls
        /// from adding it twice.
        /// </summary>
        protected void SubscribeToUpdates()
        {
            lock (this._oLocker)
            {
                if (this._bSubscribed == true) { return; }

                this._ueaLocationSerivceUpdateHandler = delegate(object s, UpdatingEventArgs args)
                {
                    if (App.Current.LocationService.Location != null)
                    {
                        // Removing the handler before reloading limits each subscription to a
                        // single reload.
                        UnsubscribeToUpdates();
                        OnNearbyLocationChanged();
                    }
                };

                App.Current.LocationService.Updated += _ueaLocationSerivceUpdateHandler;
                this._bSubscribed = true;
            }
        }

        /// <summary>
        /// Removes the handler only if one was added, and does nothing when the app has no location
        /// service.
        /// </summary>
        protected void UnsubscribeToUpdates()
        {
            if (App.Current.LocationService != null)
            {
                if (this._bSubscribed == true)
                {
                    App.Current.LocationService.Updated -= this._ueaLocationSerivceUpdateHandler;
                    this._bSubscribed = false;
                }
            }
        }
    }
}
