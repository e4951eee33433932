/*
 * Two Android fragments for browsing offers. OfferSearchFragment only shows the search layout and
 * sets the screen title. OfferMerchantListFragment reads its search criteria from saved state or
 * from its Arguments. It then fetches merchants on a background thread and posts the adapter,
 * progress bar and empty-text changes back to the UI thread. The flags _bDataHasBeenUpdated and
 * _bInitialized link OnCreate, OnResume and OnPause. A tapped merchant's coupon id and the current
 * criteria are handed to OfferCouponsListFragment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Locations;
using Android.Provider;

using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Offers;

namespace Renvedor.AndroidApp
{
	/// <summary>
	/// Inflates the OfferSearch layout, names the analytics screen and sets the title on each
	/// resume.
	/// </summary>
	public class OfferSearchFragment : Renvedor.Mobile.AL.FragmentBase
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			// Passing false leaves attaching the view to the container, since the fragment system
			// adds the returned view itself.
			View vView = iInflater.Inflate(Resource.Layout.OfferSearch, vgContainer, false);

			AnalyticsScreenName = "Search Offers";

			return vView;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Set in OnResume so the title returns whenever this fragment comes back to the
			// foreground.
			Activity.SetTitle(Resource.String.SearchOffers);
		}
	}

	/// <summary>
	/// Lists merchants matching the search fields; tapping a row opens that merchant's coupons.
	/// </summary>
	public class OfferMerchantListFragment : Renvedor.Mobile.AL.ListFragmentBase
	{
		/// <summary>
		/// Backs row clicks by position, so it is replaced together with the adapter's items.
		/// </summary>
		private List<Merchant> _lList = new List<Merchant>();
		private OfferMerchantListAdapter _oAdapter;
		/// <summary>
		/// Null until InitializeData or the ListType setter assigns it.
		/// </summary>
		private ListTypes? _ltListType = null;

		/// <summary>
		/// Shown in _tvEmpty when a load returns no merchants or throws.
		/// </summary>
		private string _sNoResultsText = "";
		private bool _bIsFirstLoad = true;

		/// <summary>
		/// Set in OnCreate and OnPause and cleared at the end of OnResume; OnResume reinitializes
		/// from Arguments only when it finds this flag cleared.
		/// </summary>
		private bool _bDataHasBeenUpdated = false;

		private TextView _tvEmpty;

		/// <summary>
		/// Search criteria sent to GetMerchants, saved in OnSaveInstanceState and forwarded on row
		/// clicks.
		/// </summary>
		public string _sSearchTerm = "";
		public string _sSearchLocation = "";
		public string _sCategory = "";
		/// <summary>
		/// Starts at 25 and is replaced only by a nonzero saved or argument value; its unit follows
		/// _dtDistanceType.
		/// </summary>
		public int _iDistance = 25;
		public string _sOfferType = "";

		public ListTypes ListType
		{
			get
			{
				// Before InitializeData runs, this reads Nearby, although InitializeData itself
				// defaults to Search.
				if (_ltListType == null)
				{
					return ListTypes.Nearby;
				}

				return _ltListType.Value;
			}
			set
			{
				_ltListType = value;
			}
		}

		private DistanceType _dtDistanceType;
		private View _vView;
		private ProgressBar _pbProgressBar;
		/// <summary>
		/// Gates UpdateListItems; true from OnCreateView or OnResume until OnPause.
		/// </summary>
		public bool _bInitialized = false;
		/// <summary>
		/// Filled from the device location only when no search location text was given; otherwise
		/// left null.
		/// </summary>
		public double? _dLatitude;
		public double? _dLongitude;

		public OfferMerchantListAdapter OfferMerchantListAdapter
		{
			get { return _oAdapter; }
		}

		/// <summary>
		/// Runs the request off the UI thread and marshals every view change through RunOnUiThread,
		/// checking Activity each time because the fragment may be detached by then.
		/// </summary>
		private void LoadMerchants()
		{
			try
			{
				Thread newThread = new Thread(new ThreadStart(delegate()
				{
					// The connection check and request both run on the worker thread; without a
					// connection no request is made.
					if (new DeviceProfileFactory().Construct().HasConnection == true)
					{
						if (Activity != null)
						{
							Activity.RunOnUiThread(() =>
							{
								// Both views are looked up together in OnCreateView, so this guard
								// covers _tvEmpty as well.
								if (_pbProgressBar != null)
								{
									_pbProgressBar.Visibility = ViewStates.Visible;
									_tvEmpty.Visibility = ViewStates.Gone;
								}
							});
						}

						try
						{
							ObveTiaBLL saBS = new ObveTiaBLL(new Renvedor.Mobile.AL.Factories.DeviceProfileFactory());
							// A blocking call; it is safe here only because this is the worker
							// thread.
							Merchants mMerchants = saBS.GetMerchants("", _dLatitude, _dLongitude, _iDistance, _sCategory, _sOfferType, _sSearchTerm, _sSearchLocation, 1, 100, _dtDistanceType);

							if (mMerchants != null && mMerchants.MerchantList != null)
							{
								if (Activity != null)
								{
									// Both actions are queued in order, so _lList is already
									// replaced when the second one checks its count.
									Activity.RunOnUiThread(() =>
									{
										_oAdapter.UpdateItems(mMerchants.MerchantList);
										_lList = mMerchants.MerchantList;
										_oAdapter.NotifyDataSetChanged();
									});

									Activity.RunOnUiThread(() =>
									{
										if (_pbProgressBar != null)
										{
											_pbProgressBar.Visibility = ViewStates.Gone;
										}

										if (_tvEmpty != null)
										{
											// For example, zero merchants hides the progress bar
											// and shows _sNoResultsText.
											if (_lList != null && _lList.Count > 0)
											{
												_tvEmpty.Visibility = ViewStates.Gone;
											}
											else
											{
												_tvEmpty.Visibility = ViewStates.Visible;
												_tvEmpty.Text = _sNoResultsText;
											}
										}
                                    });
                                }

								int iResult = mMerchants.MerchantList.Count;
							}
						}
						catch (Exception ex)
						{
							// On failure the progress bar is hidden and the no-results text is
							// shown.
							Console.WriteLine(ex);

							if (Activity != null)
							{
								Activity.RunOnUiThread(() =>
								{
									if (_pbProgressBar != null)
									{
										_pbProgressBar.Visibility = ViewStates.Gone;
									}

									if (_tvEmpty != null)
									{
										_tvEmpty.Visibility = ViewStates.Visible;
										_tvEmpty.Text = _sNoResultsText;
									}
								});
							}
						}
					}
					else
					{
						if (Activity != null)
						{
							Activity.RunOnUiThread(() =>
							{
							});
						}
					}
				}));

				// The outer catch covers only creating and starting the thread, not the work
				// inside it.
				newThread.Start();
			}
			catch (Exception ex)
			{
				if (Activity != null)
				{
					Activity.RunOnUiThread(() =>
					{
					});
				}
			}
		}

		/// <summary>
		/// Chooses the distance unit: Miles when a content profile exists, and Kilometers when the
		/// stored preferences say Metric.
		/// </summary>
		public OfferMerchantListFragment() : base()
		{
			ContentProfile fcContentProfile = new ContentProfileFactory().Construct();

			if (fcContentProfile != null)
			{
				_dtDistanceType = DistanceType.Miles;

				if (fcContentProfile.IsPreferencesAvailable)
				{
					// Pushes the profile into the preferences before reading them back.
					App.Current.Preferences.UpdateContentProfile(fcContentProfile);
					var upfPreferences = App.Current.Preferences.GetUserPreferences();
					if (upfPreferences.Unit == UserPreference.Units.Metric)
					{
						_dtDistanceType = DistanceType.Kilometers;
					}
				}
			}
		}

		/// <summary>
		/// Ignored unless the view is initialized and the adapter exists; it keeps _lList in step
		/// with the adapter so click positions stay valid.
		/// </summary>
		public void UpdateListItems(List<Merchant> lMerchants, Position pCurrentPosition)
		{
			if (_bInitialized == true)
			{
				if (_oAdapter != null)
				{
					_oAdapter.UpdateItems(lMerchants);
					_lList = lMerchants;
				}
			}
		}

		public override void OnSaveInstanceState(Bundle bOutState)
		{
			// Relies on InitializeData having set _ltListType during OnCreate.
			bOutState.PutString("ListType", _ltListType.Value.ToString());
			// Serializing the merchants lets a recreated fragment show them without fetching
			// again.
			string sMerchants = SerializationHelper.SerializeObject(_lList);
			bOutState.PutString("Merchants", sMerchants);
			bOutState.PutString("SearchTerm", _sSearchTerm);
			bOutState.PutString("SearchLocation", _sSearchLocation);
			bOutState.PutString("Category", _sCategory);
			bOutState.PutInt("Distance", _iDistance);
			bOutState.PutString("OfferType", _sOfferType);

			base.OnSaveInstanceState(bOutState);
		}

		/// <summary>
		/// Restores from saved state when there is one; otherwise it reads Arguments, sets the
		/// no-results text and may start LoadMerchants.
		/// </summary>
		private void InitializeData(Bundle bSavedInstanceState)
		{
			if (bSavedInstanceState != null)
			{
				// A list type already set through the setter is kept; an unparseable saved value
				// becomes Search, with case ignored.
				if (_ltListType == null)
				{
					ListTypes ltLookup = ListTypes.Search;

					if (Enum.TryParse(bSavedInstanceState.GetString("ListType"), true, out ltLookup) == false)
					{
						_ltListType = ListTypes.Search;
					}
					else
					{
						_ltListType = ltLookup;
					}
				}

				// This path neither calls LoadMerchants nor sets _sNoResultsText; it relies on the
				// saved list.
				string sMerchants = bSavedInstanceState.GetString("Merchants");

				if (string.IsNullOrEmpty(sMerchants) == false)
				{
					_lList = SerializationHelper.DeserializeObject<List<Merchant>>(sMerchants);
				}

				_sSearchTerm = bSavedInstanceState.GetString("SearchTerm");
				_sSearchLocation = bSavedInstanceState.GetString("SearchLocation");

				// Coordinates are used only when no location text was saved; otherwise they stay
				// as they were.
				if (string.IsNullOrEmpty(_sSearchLocation) == true && App.Current.LocationService.Location != null)
				{
					_dLatitude = App.Current.LocationService.Location.Latitude;
					_dLongitude = App.Current.LocationService.Location.Longitude;
				}

				_sCategory = bSavedInstanceState.GetString("Category");

				_sOfferType = bSavedInstanceState.GetString("OfferType");

				int iDistance = bSavedInstanceState.GetInt("Distance");

				// Zero is treated as absent, since GetInt returns 0 for a missing key, so a
				// distance of 0 is never restored.
				if (iDistance != default(int))
				{
					_iDistance = iDistance;
				}
			}
			else
			{
				if (Arguments != null)
				{
					ListTypes ltLookup = ListTypes.Search;
					// Unlike the saved-state path, this parse is case-sensitive.
					if (Arguments.GetString("ListType") != null && Enum.TryParse(Arguments.GetString("ListType"), out ltLookup))
					{
						_ltListType = ltLookup;
					}
					else
					{
						_ltListType = ListTypes.Search;
					}

					_sSearchTerm = Arguments.GetString("SearchTerm");
					_sSearchLocation = Arguments.GetString("SearchLocation");

					if (string.IsNullOrEmpty(_sSearchLocation) == true && App.Current.LocationService.Location != null)
					{
						_dLatitude = App.Current.LocationService.Location.Latitude;
						_dLongitude = App.Current.LocationService.Location.Longitude;
					}

					_sCategory = Arguments.GetString("Category");

					_sOfferType = Arguments.GetString("OfferType");

					int iDistance = Arguments.GetInt("Distance");

					if (iDistance != default(int))
					{
						_iDistance = iDistance;
					}
				}

				_sNoResultsText = GetString(Resource.String.NoResultsText);

				if (_ltListType == null)
				{
					_ltListType = ListTypes.Search;
				}

				ContentProfile fcContentProfile = new ContentProfileFactory().Construct();

				// Merchants are fetched only when the content profile reports data available.
				if (fcContentProfile.IsDataAvailable == true)
				{

					if (_ltListType == ListTypes.Search)
					{
						_sNoResultsText = GetString(Resource.String.NoResultsText);
					}

					if (_ltListType == ListTypes.Nearby)
					{
						_sNoResultsText = GetString(Resource.String.NoOffersNearbyText);
						Position pPosition = new Position();
					}

					LoadMerchants();
				}
			}
		}

		#region Event Handlers

		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);

			// InitializeData runs before the adapter is built so the adapter gets any restored
			// list. Posts from LoadMerchants run only after OnCreate returns, by which time
			// _oAdapter exists.
			InitializeData(bSavedInstanceState);
            
			_bDataHasBeenUpdated = true;
            
			// The adapter is always given ListTypes.Search, whatever _ltListType holds.
			_oAdapter = new OfferMerchantListAdapter(this, Activity, _lList, _dtDistanceType, ListTypes.Search);
            
            this.ListAdapter = _oAdapter;
        }

		public override void OnResume()
		{
			base.OnResume();
            
			if (_bDataHasBeenUpdated == false)
			{
				InitializeData(null);
                
				_oAdapter.UpdateItems(_lList);
				_oAdapter.NotifyDataSetChanged();
			}

			// For example, the category "Dining" gives the title "Dining Offers".
			if (string.IsNullOrWhiteSpace(_sCategory) == false)
			{
				Activity.Title = _sCategory + " Offers";
				AnalyticsScreenName = _sCategory + " Offers";
			}
			else
			{
				Activity.Title = "All Offers";
				AnalyticsScreenName = "All Offers";
			}

			_bDataHasBeenUpdated = false;

			_bInitialized = true;
		}

		public override void OnPause()
		{
			base.OnPause();

			_bDataHasBeenUpdated = true;

			_bInitialized = false;
		}

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			_vView = iInflater.Inflate(Resource.Layout.Offers, vgContainer, false);

			// Dual pane is on when the activity has a visible details frame.
			var detailsFrame = Activity.FindViewById<View>(Resource.Id.usabsdetails);

			this.IsDualPane = detailsFrame != null && detailsFrame.Visibility == ViewStates.Visible;

			_pbProgressBar = (ProgressBar)_vView.FindViewById(Resource.Id.pbProgressBar);
			_tvEmpty = _vView.FindViewById<TextView>(Resource.Id.tvEmpty);

			AnalyticsScreenName = "Merchant Offers";

			_bInitialized = true;

			return _vView;
		}

		private void SearchClick(InputMethodManager immManager)
		{
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}
		#endregion

		public override void OnListItemClick(ListView lvListView, View vView, int iPosition, long lID)
		{
			// The position indexes _lList, which is kept in step with the adapter's items.
			var clItem = _lList[iPosition];

			var extras = new Bundle();
			extras.PutInt("CouponID", clItem.CouponID);
			extras.PutString("SearchTerm", _sSearchTerm);
			extras.PutString("SearchLocation", _sSearchLocation);
			extras.PutString("Category", _sCategory);
			extras.PutString("OfferType", _sOfferType);
			extras.PutInt("Distance", _iDistance);
			// A missing coordinate is sent as 0.0, because a Bundle cannot hold null doubles.
			extras.PutDouble("Latitude", _dLatitude == null ? default(double) : _dLatitude.Value);
			extras.PutDouble("Longitude", _dLongitude == null ? default(double) : _dLongitude.Value);
            

			OfferCouponsListFragment ocOfferCoupons = new OfferCouponsListFragment()
			{
				Arguments = extras
			};

			LoadMainFragment(ocOfferCoupons);
			
		}

		/// <summary>
		/// Selects the no-results text; only Nearby and Search exist.
		/// </summary>
		public enum ListTypes
		{
			Nearby,
			Search
		}
	}
}
