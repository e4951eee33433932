/*
 * Shows campgrounds as pins on a Google map and keeps markers only for campgrounds inside the
 * visible region, adding and removing them on every camera change. The campground list is loaded
 * once from the business layer and cached; filter changes from the dialog or the main activity
 * mark that cached list and redraw the affected markers with normal or filtered icons. The camera
 * target, zoom and display position survive through the saved-state bundle or fragment arguments
 * and are reapplied when the map is ready and on resume. After each marker pass the campgrounds in
 * view get nearby status and are published through OnMapListUpdated.
 */
using Android.Content.PM;
using Android.Gms.Analytics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Renvedor.AL.Map;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Services;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using System;
using System.Collections.Generic;
using Renvedor.Mobile.Business;

namespace Renvedor.AndroidApp
{
	/// <summary>
	/// Implements IOnMapReadyCallback so that GetMapAsync in OnCreateView hands the map to
	/// OnMapReady; until then _gmMap is null and map-dependent steps are skipped.
	/// </summary>
	public class CampMapFragment : FragmentBase, IOnMapReadyCallback
	{
		#region Private Properties

		/// <summary>
		/// Camera target to return to, filled from the saved bundle, from arguments or in OnPause;
		/// while null, UpdateCurrentLocation falls back to the device location or llDefault.
		/// </summary>
		private LatLng _llPreviousLocation;
		private float _fPreviousZoom;
		private MapView _mvMapView;
		private GoogleMap _gmMap;
		/// <summary>
		/// The eight icons cover four segmentation types, each in a matched and a filtered-out
		/// form; SetUpMapIfNeeded creates any that are null and OnPause disposes and nulls all of
		/// them, so each resume rebuilds them.
		/// </summary>
		private BitmapDescriptor _iIcon;
		private BitmapDescriptor _iIconHoliday;
		private BitmapDescriptor _iIconResort;
		private BitmapDescriptor _iIconJourney;
		private BitmapDescriptor _iIconHolidayFiltered;
		private BitmapDescriptor _iIconResortFiltered;
		private BitmapDescriptor _iIconJourneyFiltered;
		private BitmapDescriptor _iIconFiltered;
		/// <summary>
		/// Rebuilt from scratch on each AddMarkersToMap pass; it holds the campgrounds inside the
		/// current bounds and is the list sent with OnMapListUpdated.
		/// </summary>
		private List<Campground> _lVisibleCampgrounds;
		private Button _btnFilter;
		/// <summary>
		/// Loaded only while still null, so the first successful load is kept for the fragment's
		/// life; OnFilterChanged changes IsFilterMatch on these same objects.
		/// </summary>
		private List<Campground> _cCampgrounds;
		private CameraPosition _cpSavedCameraPosition;
		/// <summary>
		/// Kept in a field so UnsubscribeToUpdates can detach exactly the delegate that
		/// SubscribeToUpdates attached.
		/// </summary>
		private EventHandler<UpdatingEventArgs> _ueaLocationSerivceUpdateHandler;
		protected bool _bSubscribed;
		/// <summary>
		/// Stops AddMarkersToMap from opening an info window more than once; OnSaveInstanceState
		/// resets it so a restored fragment can open one again.
		/// </summary>
		private bool _bHasShownWindow;

		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Static, so the dialog reference outlives fragment instances; OnResume reattaches and
		/// OnPause detaches this fragment's filter handler on it.
		/// </summary>
		public static CampFilterDialog _cidItemDialog;
		/// <summary>
		/// One marker per campground currently drawn, keyed by CampgroundID converted to int;
		/// presence of a key is what AddMarkersToMap uses to avoid adding a second marker.
		/// </summary>
		private Dictionary<int, Marker> _dVisibleMarkers = new Dictionary<int, Marker>();
		protected object _oLocker = new object();

		/// <summary>
		/// Camera fallback used at zoom 4 when neither a previous location nor a device location is
		/// available.
		/// </summary>
		private readonly static LatLng llDefault = new LatLng(39.833333, -98.583333);

		/// <summary>
		/// Starts with an empty handler, so raising it needs no subscriber.
		/// </summary>
		public event EventHandler<MapListUpdateEventArgs> OnMapListUpdated = delegate { };
		
		public Position DisplayPosition { get; set; }
		public CampListFragment.DisplayPositionTypes DisplayPositionType;
		private DistanceType _dtDistanceType;

		#endregion

		#region Constructors

		/// <summary>
		/// The distance unit starts as Miles and switches to Kilometers only when the profile has
		/// preferences and the stored unit is Metric; the profile is also pushed into the app
		/// preferences before the unit is read.
		/// </summary>
		public CampMapFragment()
		{
			// Get the user profile and apply it...
			ContentProfile cpProfile = new ContentProfileFactory().Construct();
			_dtDistanceType = DistanceType.Miles;
			if (cpProfile.IsPreferencesAvailable)
			{
				App.Current.Preferences.UpdateContentProfile(cpProfile);

				if (App.Current.Preferences.GetUserPreferences().Unit == UserPreference.Units.Metric)
				{
					_dtDistanceType = DistanceType.Kilometers;
				}
			}
		}
		#endregion
		#region Overridden Methods

		/// <summary>
		/// Coordinates are rounded to two decimals by formatting with "0.##" and parsing back, e.g.
		/// 40.12345 becomes "40.12" and then 40.12; zoom is stored as is. Nothing is written until
		/// the map exists.
		/// </summary>
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			if (_gmMap != null)
			{
				bOutState.PutFloat("Zoom", _gmMap.CameraPosition.Zoom);
				bOutState.PutDouble("Latitude", Convert.ToDouble(_gmMap.CameraPosition.Target.Latitude.ToString("0.##")));
				bOutState.PutDouble("Longitude", Convert.ToDouble(_gmMap.CameraPosition.Target.Longitude.ToString("0.##")));
				// The display position type is written only together with a non-null position, so
				// a restored fragment keeps its field default for the type when no position was
				// saved.
				if (DisplayPosition != null)
				{
					string strDisplayPosition = SerializationHelper.SerializeObject<Position>(DisplayPosition);
					bOutState.PutString("DisplayPosition", strDisplayPosition);

					string strDisplayPositionType = SerializationHelper.SerializeObject<CampListFragment.DisplayPositionTypes>(DisplayPositionType);
					bOutState.PutString("DisplayPositionType", strDisplayPositionType);
				}
				
				_bHasShownWindow = false;
			}
			
			base.OnSaveInstanceState(bOutState);
		}

		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);
		}

		/// <summary>
		/// Runs once the asynchronous map request completes; storing the map first lets
		/// InitializeMapAndHandlers attach events and move the camera.
		/// </summary>
		public void OnMapReady(GoogleMap map)
		{
			_gmMap = map;
			InitializeMapAndHandlers();
		}

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			// Dual-pane mode is inferred from the activity's secondary frame existing and being
			// visible; it decides which frame later navigation replaces.
			View vwReturn = iInflater.Inflate(Resource.Layout.CampMapFragment, vgContainer, false);

			View vwList = Activity.FindViewById(Resource.Id.SecondaryFrame);
			IsDualPane = (vwList != null) && (vwList.Visibility == ViewStates.Visible);

			_mvMapView = vwReturn.FindViewById<MapView>(Resource.Id.mapView);
			// The MapView must receive the lifecycle calls itself, starting with OnCreate on the
			// same bundle, before GetMapAsync is requested.
			_mvMapView.OnCreate(bSavedInstanceState);
			_mvMapView.GetMapAsync(this);

			AnalyticsScreenName = "Nearby Map";
			if (IsDualPane)
			{
				MainActivity maMain = Activity as MainActivity;
				if (maMain != null)
				{
					maMain.AttachThis(this);
				}
			}
		
			try
			{
				// A saved bundle takes precedence; arguments are read only when there is no saved
				// state and no location is already set.
				if (bSavedInstanceState != null)
				{
					_fPreviousZoom = bSavedInstanceState.GetFloat("Zoom");
					double dblLatitude = bSavedInstanceState.GetDouble("Latitude");
					double dblLongitude = bSavedInstanceState.GetDouble("Longitude");
			
					// GetDouble returns 0 for a missing key, so a latitude or longitude of exactly
					// 0 is treated as absent and leaves the previous location unset.
					if (dblLatitude != 0 && dblLongitude != 0)
					{
						_llPreviousLocation = new LatLng(dblLatitude, dblLongitude);
					}
			
					string strDisplayPosition = bSavedInstanceState.GetString("DisplayPosition");
					if (!String.IsNullOrEmpty(strDisplayPosition))
					{
						DisplayPosition = SerializationHelper.DeserializeObject<Position>(strDisplayPosition);
					}
			
					string strDisplayPositionType = bSavedInstanceState.GetString("DisplayPositionType");
					if (!String.IsNullOrEmpty(strDisplayPositionType))
					{
						DisplayPositionType = SerializationHelper.DeserializeObject<CampListFragment.DisplayPositionTypes>(strDisplayPositionType);
					}
				}
				else if (_llPreviousLocation == null && Arguments != null)
				{
					_fPreviousZoom = Arguments.GetFloat("Zoom");
					double dblLatitude = Arguments.GetDouble("Latitude");
					double dblLongitude = Arguments.GetDouble("Longitude");
			
					if (dblLatitude != 0 && dblLongitude != 0)
					{
						_llPreviousLocation = new LatLng(dblLatitude, dblLongitude);
			
						// Example: arguments carry latitude and longitude but no zoom, so GetFloat
						// gives 0 and the zoom becomes 7.
						if (_fPreviousZoom == default(float))
						{
							_fPreviousZoom = 7;
						}
					}
			
					string strDisplayPosition = Arguments.GetString("DisplayPosition");
					if (!String.IsNullOrEmpty(strDisplayPosition))
					{
						DisplayPosition = SerializationHelper.DeserializeObject<Position>(strDisplayPosition);
					}
			
					string strDisplayPositionType = Arguments.GetString("DisplayPositionType");
					if (!String.IsNullOrEmpty(strDisplayPositionType))
					{
						DisplayPositionType = SerializationHelper.DeserializeObject<CampListFragment.DisplayPositionTypes>(strDisplayPositionType);
					}
				}
			}
			catch (Exception)
			{
			}

			// The button row exists only in some layouts and is hidden in dual-pane mode, where
			// the list is shown beside the map.
			LinearLayout llButtonListHolder = vwReturn.FindViewById<LinearLayout>(Resource.Id.llButtonListHolder);
			if (llButtonListHolder != null)
			{
				// Most likely a landscape, tablet device
				if (IsDualPane)
				{
					llButtonListHolder.Visibility = ViewStates.Gone;
				}
				else
				{
					llButtonListHolder.Visibility = ViewStates.Visible;
					
					Button btnNearby = vwReturn.FindViewById<Button>(Resource.Id.btnNearby);
					if (btnNearby != null)
					{
						btnNearby.Visibility = ViewStates.Visible;
						// Sends the current camera target, rounded like the saved state, plus zoom
						// and display position to a NearbyMap list; LoadFragment picks the frame
						// by pane mode.
						btnNearby.Click += (object sender, EventArgs e) =>
						{
							try
							{
								App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
									.SetCategory("Map")
									.SetAction("Button Click: Listings")
									.SetLabel("Map")
									.Build());
							}
							catch (Exception)
							{
								// The exception is rethrown, so a failed analytics send also stops
								// the navigation below.
								throw;
							}

							CampListFragment camp = new CampListFragment();
							Bundle args = new Bundle();
							args.PutString("ListType", CampListFragment.ListTypes.NearbyMap.ToString());
							args.PutDouble("Latitude", Convert.ToDouble(_gmMap.CameraPosition.Target.Latitude.ToString("0.##")));
							args.PutDouble("Longitude", Convert.ToDouble(_gmMap.CameraPosition.Target.Longitude.ToString("0.##")));
							args.PutFloat("Zoom", _gmMap.CameraPosition.Zoom);
							if (DisplayPosition != null)
							{
								string strDisplayPosition = SerializationHelper.SerializeObject<Position>(DisplayPosition);
								args.PutString("DisplayPosition", strDisplayPosition);

								string strDisplayPositionType = SerializationHelper.SerializeObject<CampListFragment.DisplayPositionTypes>(DisplayPositionType);
								args.PutString("DisplayPositionType", strDisplayPositionType);
							}
							camp.Arguments = args;
							LoadFragment(camp);
						};
					}
					
					Button btnRecent = vwReturn.FindViewById<Button>(Resource.Id.btnRecent);
					if (btnRecent != null) {
						// Recent and Favorites lists carry only the list type and always replace
						// the primary frame.
						btnRecent.Click += (object sender, EventArgs e) =>
						{
							try
							{
								App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
									.SetCategory("Map")
									.SetAction("Button Click: Recent")
									.SetLabel("Map")
									.Build());
							}
							catch (Exception)
							{
								throw;
							}

							CampListFragment camp = new CampListFragment();
							Bundle args = new Bundle();
							args.PutString("ListType", CampListFragment.ListTypes.Recent.ToString());
							camp.Arguments = args;
							LoadMainFragment(camp);
						};
					}
					
					Button btnFavorites = vwReturn.FindViewById<Button>(Resource.Id.btnFavorites);
					if (btnFavorites != null)
					{
						btnFavorites.Click += (object sender, EventArgs e) =>
						{
							try
							{
								App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
									.SetCategory("Map")
									.SetAction("Button Click: Favorites")
									.SetLabel("Map")
									.Build());
							}
							catch (Exception)
							{
								throw;
							}
							CampListFragment camp = new CampListFragment();
							Bundle args = new Bundle();
							args.PutString("ListType", CampListFragment.ListTypes.Favorite.ToString());
							camp.Arguments = args;
							LoadMainFragment(camp);
						};
					}
					
					_btnFilter = vwReturn.FindViewById<Button>(Resource.Id.btnFilter);
					if (_btnFilter != null)
					{
						// The filter button starts selected when a global campground filter is
						// already set.
						if (App.Current.CampgroundFilter != null && Activity != null)
						{
							Activity.RunOnUiThread(() =>
							{
								_btnFilter.Selected = true;
							});
						}

						_btnFilter.Click += (object sender, EventArgs e) =>
						{
							try
							{
								App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
									.SetCategory("Map")
									.SetAction("Button Click: Filter")
									.SetLabel("Map")
									.Build());
							}
							catch (Exception)
							{
								throw;
							}

							// The dialog goes into the static field so that OnResume and OnPause
							// can re-wire its event for a recreated fragment.
							FragmentTransaction ftTransaction = FragmentManager.BeginTransaction();
							_cidItemDialog = new CampFilterDialog();
							_cidItemDialog.OnFilterChanged += cidItemDialog_OnFilterChanged;
							_cidItemDialog.Show(ftTransaction, "CampFilterDialog");
						};
					}

				}
			}

			// In dual-pane mode the main activity can also announce filter changes, which lead to
			// the same OnFilterChanged handling.
			if (IsDualPane)
			{
				MainActivity maMain = Activity as MainActivity;
				if (maMain != null)
				{
					maMain.OnHandleFilterChanged += maMain_OnHandleFilterChanged;
				}
			}
			return vwReturn;
		}

		void maMain_OnHandleFilterChanged(object sender, EventArgs e)
		{
			OnFilterChanged();
		}
		
		/// <summary>
		/// Does nothing until campgrounds are loaded. With a filter set, the cached list and filter
		/// go to CampgroundFilterBLL and markers are refreshed; without one, the filtered-out marks
		/// are cleared. Either way each campground that has a marker gets it replaced so its icon
		/// follows the new match state.
		/// </summary>
		public void OnFilterChanged()
		{
			if (_cCampgrounds == null)
			{
				return;
			}

			if (App.Current.CampgroundFilter != null)
			{
				CampgroundFilterBLL cfbFilterBLL = new CampgroundFilterBLL(new ContentProfileFactory().Construct());
				cfbFilterBLL.FilterCampgrounds(_cCampgrounds, App.Current.CampgroundFilter);

				if (Activity != null)
				{
					Activity.RunOnUiThread(() =>
					{
						if (_btnFilter != null)
						{
							_btnFilter.Selected = true;
						}
					});
				}
				AddMarkersToMap();
			}
			else
			{
				foreach (Campground cCampground in _cCampgrounds)
				{
					// Only false is reset to null; null and true both select the matched icons in
					// CreateMarker, so after this every campground draws normally.
					if (cCampground.IsFilterMatch != null && cCampground.IsFilterMatch == false)
					{
						cCampground.IsFilterMatch = null;
					}
				}

				if (Activity != null)
				{
					Activity.RunOnUiThread(() =>
					{
						if (_btnFilter != null)
						{
							_btnFilter.Selected = false;
						}
					});
				}
			}

			foreach (Campground cCampground in _cCampgrounds)
			{
				// Declared inside the loop, so each queued UI action captures its own id and
				// campground.
				int iCampgroundID = Convert.ToInt32(cCampground.CampgroundID);
				if (_dVisibleMarkers.ContainsKey(iCampgroundID))
				{
					if (Activity != null)
					{
						Activity.RunOnUiThread(() =>
						{
							try
							{
								Marker mMarker = _dVisibleMarkers[iCampgroundID];
								// Only a visible marker is removed; errors from Remove are ignored
								// so the dictionary entry is still replaced.
								if (mMarker != null && mMarker.Visible == true)
								{
									mMarker.Remove();
								}
							}
							catch (Exception)
							{
							}
							// Removing the key before Add keeps Dictionary.Add from throwing on a
							// duplicate id.
							_dVisibleMarkers.Remove(iCampgroundID);
							_dVisibleMarkers.Add(iCampgroundID, _gmMap.AddMarker(CreateMarker(cCampground)));
						});
					}
				}
			}
		}

		private void cidItemDialog_OnFilterChanged(object sender, EventArgs e)
		{
			OnFilterChanged();
		}

		public override void OnActivityCreated(Bundle p0)
		{
			base.OnActivityCreated(p0);
			// Initializes the Maps SDK for this activity before map objects such as icon
			// descriptors are created.
			MapsInitializer.Initialize(Activity);
		}

		public override void OnStart()
		{
			base.OnStart();
			// Also runs before OnMapReady; with no map yet it only clears markers and loads icons.
			InitializeMapAndHandlers();
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.SetTitle(Resource.String.MenuMap);

			// Forwarded to the MapView, which needs the host lifecycle calls.
			_mvMapView.OnResume();

			if (_gmMap != null)
			{
				// Icons were disposed in OnPause, so they are rebuilt and every marker is cleared
				// and redrawn with them.
				SetUpMapIfNeeded();
				AddMarkersToMap();
			}

			// Reapplies the camera recorded in OnPause or restored in OnCreateView.
			if (_llPreviousLocation != null && Activity != null && _gmMap != null)
			{
				Activity.RunOnUiThread(() =>
				{
					_gmMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(_llPreviousLocation, _fPreviousZoom));
				});
			}

			if (_cidItemDialog != null)
			{
				_cidItemDialog.OnFilterChanged += cidItemDialog_OnFilterChanged;
			}
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			if (_gmMap != null)
			{
				// Captured before the MapView is destroyed, while the map's camera is still
				// readable.
				_cpSavedCameraPosition = _gmMap.CameraPosition;
			}

			if (_mvMapView != null)
			{
				_mvMapView.OnDestroy();
			}
		}

		/// <summary>
		/// Records the camera target and zoom when both coordinates are nonzero so OnResume returns
		/// there, then disposes all eight icons and detaches the dialog handler that OnResume
		/// reattaches.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();
			if (_mvMapView != null)
			{
				if (_gmMap != null)
				{
					double dblLatitude = _gmMap.CameraPosition.Target.Latitude;
					double dblLongitude = _gmMap.CameraPosition.Target.Longitude;
			
					if (dblLatitude != 0 && dblLongitude != 0)
					{
						_fPreviousZoom = _gmMap.CameraPosition.Zoom;
						_llPreviousLocation = new LatLng(dblLatitude, dblLongitude);
					}
				}
				_mvMapView.OnPause();
			}
			
			if (_iIcon != null) 
			{ 
				_iIcon.Dispose();
				_iIcon = null;
			}

			if (_iIconHoliday != null)
			{
				_iIconHoliday.Dispose();
				_iIconHoliday = null;
			}

			if (_iIconJourney != null)
			{
				_iIconJourney.Dispose();
				_iIconJourney = null;
			}

			if (_iIconResort != null)
			{
				_iIconResort.Dispose();
				_iIconResort = null;
			}

			if (_iIconHolidayFiltered != null)
			{
				_iIconHolidayFiltered.Dispose();
				_iIconHolidayFiltered = null;
			}

			if (_iIconJourneyFiltered != null)
			{
				_iIconJourneyFiltered.Dispose();
				_iIconJourneyFiltered = null;
			}

			if (_iIconResortFiltered != null)
			{
				_iIconResortFiltered.Dispose();
				_iIconResortFiltered = null;
			}

			if (_iIconFiltered != null)
			{
				_iIconFiltered.Dispose();
				_iIconFiltered = null;
			}

			if (_cidItemDialog !=  null)
			{
				_cidItemDialog.OnFilterChanged -= cidItemDialog_OnFilterChanged;
			}
		}

		public override void OnLowMemory()
		{
			base.OnLowMemory();
			if (_mvMapView != null)
			{
				_mvMapView.OnLowMemory();
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Called from both OnStart and OnMapReady, so each handler is detached before being
		/// attached to keep one subscription per event. The my-location layer is enabled only when
		/// fine location is granted.
		/// </summary>
		private void InitializeMapAndHandlers()
		{
			SetUpMapIfNeeded();
			
			if (_gmMap != null)
			{
				if (ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted)
				{
					_gmMap.MyLocationEnabled = true;
				}
				_gmMap.MyLocationChange -= MapOnMyLocationChange;
				_gmMap.MarkerDragStart -= MapOnMarkerDragStart;
				_gmMap.MarkerDragEnd -= MapOnMarkerDragEnd;
				_gmMap.CameraChange -= MapOnCameraChange;
				_gmMap.InfoWindowClick -= InfoWindowClick;
				_gmMap.MyLocationChange += MapOnMyLocationChange;
				_gmMap.MarkerDragStart += MapOnMarkerDragStart;
				_gmMap.MarkerDragEnd += MapOnMarkerDragEnd;
				_gmMap.CameraChange += MapOnCameraChange;
				_gmMap.InfoWindowClick += InfoWindowClick;
				UpdateCurrentLocation();
			}
		}
		
		/// <summary>
		/// Every camera move triggers a full pass that adds markers entering the view and removes
		/// those leaving it.
		/// </summary>
		private void MapOnCameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
		{
			AddMarkersToMap();
		}

		/// <summary>
		/// Work runs on the UI thread. The first pass with data available loads campgrounds,
		/// filtered when a global filter exists; each pass then walks the full list against the
		/// visible bounds, adds missing markers inside them, removes markers outside them, and
		/// reports the campgrounds in view with nearby status measured from the camera target in
		/// the chosen unit.
		/// </summary>
		private void AddMarkersToMap()
		{
			if (Activity != null)
			{
				Activity.RunOnUiThread(() =>
				{
					ContentProfile cpUserProfile = new ContentProfileFactory().Construct();
					CampgroundsBLL cbllBLL = new CampgroundsBLL(cpUserProfile);

					if (_cCampgrounds == null)
					{
						Console.WriteLine("IsDataAvailable: " + cpUserProfile.IsDataAvailable.ToString());

						if (cpUserProfile.IsDataAvailable)
						{
							if (App.Current.CampgroundFilter != null)
							{
								_cCampgrounds = cbllBLL.GetCampgrounds(App.Current.CampgroundFilter);
							}
							else
							{
								_cCampgrounds = cbllBLL.GetCampgrounds();
							}
						}
					}

					if (_cCampgrounds != null)
					{
						if (_gmMap != null)
						{
							_lVisibleCampgrounds = new List<Campground>();
							LatLngBounds bounds = _gmMap.Projection.VisibleRegion.LatLngBounds;
							foreach (Campground cCampground in _cCampgrounds)
							{
								int iCampgroundID = Convert.ToInt32(cCampground.CampgroundID);
								if (bounds.Contains(new LatLng(Convert.ToDouble(cCampground.Latitude), Convert.ToDouble(cCampground.Longitude))))
								{
									if (!_dVisibleMarkers.ContainsKey(iCampgroundID))
									{
										Marker mMarker = _gmMap.AddMarker(CreateMarker(cCampground));
										_dVisibleMarkers.Add(iCampgroundID, mMarker);

										if (_llPreviousLocation != null)
										{
											// Matching is on two-decimal strings, e.g. a
											// campground at 40.1234, -98.5678 gives "40.12" and
											// "-98.57" and matches a previous location saved as
											// 40.12, -98.57; only the first match opens its info
											// window.
											if (Convert.ToDouble(cCampground.Latitude).ToString("0.##") == _llPreviousLocation.Latitude.ToString("0.##"))
											{
												if (Convert.ToDouble(cCampground.Longitude).ToString("0.##") == _llPreviousLocation.Longitude.ToString("0.##") && !_bHasShownWindow)
												{
													mMarker.ShowInfoWindow();
													_bHasShownWindow = true;
												}
											}
										}
									}
									_lVisibleCampgrounds.Add(cCampground);
								}
								else if (_dVisibleMarkers.ContainsKey(iCampgroundID))
								{
									try
									{
										_dVisibleMarkers[iCampgroundID].Remove();
									}
									catch (Exception)
									{
									}
									_dVisibleMarkers.Remove(iCampgroundID);
								}
							}

							if (OnMapListUpdated != null)
							{
								cbllBLL.PopulateNearbyStatus(_lVisibleCampgrounds, new Position() { Latitude = _gmMap.CameraPosition.Target.Latitude, Longitude = _gmMap.CameraPosition.Target.Longitude }, _dtDistanceType, true);
								OnMapListUpdated(this, new MapListUpdateEventArgs() { Campgrounds = _lVisibleCampgrounds, NearbyPosition = new Position() { Latitude = _gmMap.CameraPosition.Target.Latitude, Longitude = _gmMap.CameraPosition.Target.Longitude } });
							}
						}
						else
						{
							// Shown when campgrounds are loaded but the map is not yet available.
							Toast.MakeText(Activity.ApplicationContext, "Sorry!  There was an error trying to load the campgrounds.", ToastLength.Short).Show();
						}
					}
				});
			}
		}

		/// <summary>
		/// A campground whose IsFilterMatch is null or true gets the matched icon for its
		/// segmentation; false gets the filtered icon. Anchor (0.5, 1) puts the pin's bottom centre
		/// on the coordinates. A segmentation outside the four listed leaves the icon unset.
		/// </summary>
		private MarkerOptions CreateMarker(Campground cCampground)
		{
			Android.Gms.Maps.Model.MarkerOptions mReturn = null;
			if (cCampground.IsFilterMatch == null || cCampground.IsFilterMatch == true)
			{
				mReturn = new MarkerOptions()
							.SetPosition(new LatLng(Convert.ToDouble(cCampground.Latitude), Convert.ToDouble(cCampground.Longitude)))
							.Anchor(0.5f, 1)
							.SetSnippet(cCampground.Address + "<br />" + cCampground.City + ", " + cCampground.StateProvinceCode + " " + cCampground.PostalCode).SetTitle(cCampground.Name);

				if (cCampground.Segmentation == Campground.SegmentationTypes.Holiday)
				{
					mReturn.InvokeIcon(_iIconHoliday);
				}
				else if (cCampground.Segmentation == Campground.SegmentationTypes.Journey)
				{
					mReturn.InvokeIcon(_iIconJourney);
				}
				else if (cCampground.Segmentation == Campground.SegmentationTypes.Resort)
				{
					mReturn.InvokeIcon(_iIconResort);
				}
				else if (cCampground.Segmentation == Campground.SegmentationTypes.Standard)
				{
					mReturn.InvokeIcon(_iIcon);
				}
			}
			else
			{

				mReturn = new MarkerOptions()
							.SetPosition(new LatLng(Convert.ToDouble(cCampground.Latitude), Convert.ToDouble(cCampground.Longitude)))
							.Anchor(0.5f, 1)
							.SetSnippet(cCampground.Address + "<br />" + cCampground.City + ", " + cCampground.StateProvinceCode + " " + cCampground.PostalCode).SetTitle(cCampground.Name);

				if (cCampground.Segmentation == Campground.SegmentationTypes.Holiday)
				{
					mReturn.InvokeIcon(_iIconHolidayFiltered);
				}
				else if (cCampground.Segmentation == Campground.SegmentationTypes.Journey)
				{
					mReturn.InvokeIcon(_iIconJourneyFiltered);
				}
				else if (cCampground.Segmentation == Campground.SegmentationTypes.Resort)
				{
					mReturn.InvokeIcon(_iIconResortFiltered);
				}
				else if (cCampground.Segmentation == Campground.SegmentationTypes.Standard)
				{
					mReturn.InvokeIcon(_iIconFiltered);
				}
			}
			return mReturn;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The campground is found by comparing the marker title with campground names, so the
		/// first campground with that name in the list is the one opened; no match means no
		/// navigation.
		/// </summary>
		private void InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
		{
			Marker mMarker = e.Marker;
			Campground cCampground = _cCampgrounds.Find(c => c.Name == mMarker.Title);
			if (cCampground != null)
			{
				Fragment fFragment = new CampDetailsFragment(Convert.ToInt32(cCampground.CampgroundID));
			
				try
				{
					App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
						.SetCategory("Map")
						.SetAction("Button Click: Map Info Window")
						.SetLabel("Map")
						.Build());
				}
				catch (Exception)
				{
					throw;
				}

				// Details open beside the map in dual-pane mode and replace the map otherwise;
				// both are added to the back stack.
				if (IsDualPane)
				{
					FragmentManager.BeginTransaction().Replace(Resource.Id.SecondaryFrame, fFragment).AddToBackStack(null).Commit();
				}
				else
				{
					FragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fFragment).AddToBackStack(null).Commit();
				}
			}
		}

		private void MapOnMarkerDragEnd(object sender, GoogleMap.MarkerDragEndEventArgs e)
		{
		}
		
		private void MapOnMarkerDragStart(object sender, GoogleMap.MarkerDragStartEventArgs e)
		{
		}

		/// <summary>
		/// Seeds the app location service only when it has no location yet, so an existing location
		/// is never overwritten from here.
		/// </summary>
		private void MapOnMyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs e)
		{
			if (App.Current.LocationService.Location == null)
			{
				App.Current.LocationService.Location = e.Location;
			}
		}

		/// <summary>
		/// Removes every existing marker and starts a new dictionary, so the next AddMarkersToMap
		/// draws all visible campgrounds again; icons load only when null and a loading failure
		/// leaves the remaining ones null.
		/// </summary>
		private void SetUpMapIfNeeded()
		{
			if (_gmMap != null)
			{
				_gmMap.SetInfoWindowAdapter(new CampgroundInfoWindowAdapter());
			}

			foreach (Marker mExisting in _dVisibleMarkers.Values)
			{
				try
				{
					mExisting.Remove();
				}
				catch (Exception)
				{
				}
			}
			_dVisibleMarkers = new Dictionary<int, Marker>();
			try
			{
				if (_iIcon == null)  { _iIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_campground); }
				if (_iIconResort == null) { _iIconResort = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_resort); }
				if (_iIconJourney == null) { _iIconJourney = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_journey); }
				if (_iIconHoliday == null) { _iIconHoliday = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_holiday); }
				
				if (_iIconFiltered == null) { _iIconFiltered = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_campground_filtered); }
				if (_iIconResortFiltered == null) { _iIconResortFiltered = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_resort_filtered); }
				if (_iIconJourneyFiltered == null) { _iIconJourneyFiltered = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_journey_filtered); }
				if (_iIconHolidayFiltered == null) { _iIconHolidayFiltered = BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_holiday_filtered);}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Chooses the camera in order: previous location at previous zoom, then device location at
		/// zoom 7, then llDefault at zoom 4 with a toast and a subscription that waits for a
		/// location.
		/// </summary>
		private void UpdateCurrentLocation()
		{
			if (_gmMap != null && Activity != null)
			{
				Activity.RunOnUiThread(() =>
				{
					if (_llPreviousLocation != null)
					{
						_gmMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(_llPreviousLocation, _fPreviousZoom));
					}
					else
					{
						if (App.Current.LocationService.Location != null)
						{
							_gmMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(App.Current.LocationService.Location.Latitude, App.Current.LocationService.Location.Longitude), 7));
						}
						else
						{
							Toast.MakeText(Activity.ApplicationContext, "Your current location is currently unavailable.", ToastLength.Long).Show();
							_gmMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(llDefault, 4));
							SubscribeToUpdates();
						}
					}
				});
			}
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// The lock and flag allow at most one attached handler; it moves the camera at zoom 4 to
		/// the first non-null location reported and then detaches itself.
		/// </summary>
		protected void SubscribeToUpdates()
		{
			lock (_oLocker)
			{
				if (_bSubscribed)
				{
					return;
				}

				_ueaLocationSerivceUpdateHandler = (s, args) =>
				{
					if (App.Current.LocationService.Location != null)
					{
						_gmMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(App.Current.LocationService.Location.Latitude, App.Current.LocationService.Location.Longitude), 4));
						UnsubscribeToUpdates();
					}
				};

				App.Current.LocationService.Updated += _ueaLocationSerivceUpdateHandler;
				_bSubscribed = true;
			}
		}
		
		protected void UnsubscribeToUpdates()
		{
			// Detaches the stored delegate only while subscribed, so repeated calls do nothing.
			if (App.Current.LocationService != null && _bSubscribed)
			{
				App.Current.LocationService.Updated -= _ueaLocationSerivceUpdateHandler;
				_bSubscribed = false;
			}
		}

		/// <summary>
		/// Replaces the secondary frame in dual-pane mode and the primary frame otherwise, keeping
		/// the map reachable through the back stack.
		/// </summary>
		protected void LoadFragment(Fragment fFragment)
		{
			if (IsDualPane)
			{
				FragmentManager.BeginTransaction().Replace(Resource.Id.SecondaryFrame, fFragment).AddToBackStack(null).Commit();
			}
			else
			{
				FragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fFragment).AddToBackStack(null).Commit();
			}
		}

		/// <summary>
		/// Always replaces the primary frame, whatever the pane mode.
		/// </summary>
		protected void LoadMainFragment(Fragment fFragment)
		{
			FragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fFragment).AddToBackStack(null).Commit();
		}
		#endregion
	}
}
