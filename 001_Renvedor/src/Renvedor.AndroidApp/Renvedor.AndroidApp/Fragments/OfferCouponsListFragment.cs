/*
 * Shows the coupons associated with one coupon ID in a list and opens a details fragment when one
 * is tapped. Filter values (coupon ID, distance, category, offer type, search term and location)
 * come from the saved-instance bundle when the fragment is recreated, or from its Arguments
 * otherwise. Only the Arguments path starts a background fetch, and only when the content profile
 * reports data. Results go into `_lList` and the shared adapter on the UI thread, and an
 * empty-state text is shown or hidden from the list count. The flags `_bDataHasBeenUpdated` and
 * `_bInitialized` are set across the lifecycle callbacks and decide whether `OnResume` reloads and
 * whether `UpdateListItems` accepts a pushed list.
 */
namespace Renvedor.AndroidApp
{
    public class OfferCouponsListFragment : Renvedor.Mobile.AL.ListFragmentBase
    {
        /// <summary>
        /// Set true by `OnCreateView` and `OnResume` and false by `OnPause`; while false,
        /// `UpdateListItems` ignores incoming lists.
        /// </summary>
        public bool _bInitialized;

        /// <summary>
        /// The coupon whose associated coupons are fetched. Bundle restores only overwrite it with
        /// a nonzero value, so a missing key (read as 0) keeps the current ID.
        /// </summary>
        public int _iCouponID;

        /// <summary>
        /// Saved as 0.0 when null, and a restored 0.0 is not assigned, so these stay null after a
        /// round trip without a location. The fetch in `LoadOffers` reads the location service, not
        /// these fields.
        /// </summary>
        public double? _dLatitude;
        public double? _dLongitude;

        /// <summary>
        /// Created in `OnCreate` from `_lList` and used as the list's adapter; `LoadOffers`,
        /// `UpdateListItems` and `OnResume` all refresh it.
        /// </summary>
        Renvedor.Mobile.AL.Offers.OfferCouponListAdapter _oAdapter;

        public Renvedor.Mobile.AL.Offers.OfferCouponListAdapter OfferCouponListAdapter
        {
            get
            {
                return _oAdapter;
            }
        }

        /// <summary>
        /// `OnCreate` and `OnPause` set this to true, and `OnResume` clears it after checking it.
        /// `OnResume` re-initializes only when neither has run since the previous resume.
        /// </summary>
        bool _bDataHasBeenUpdated = false;
        /// <summary>
        /// Kept in step with the adapter's items. `OnListItemClick` indexes it by row position, and
        /// `OnSaveInstanceState` serializes it.
        /// </summary>
        System.Collections.Generic.List<Renvedor.Mobile.Models.Coupon> _lList = new System.Collections.Generic.List<Renvedor.Mobile.Models.Coupon>();
        Android.Widget.TextView _tvEmpty;
        /// <summary>
        /// Loaded from resources only on the Arguments path of `InitializeData`, so after a bundle
        /// restore the empty view shows this blank value.
        /// </summary>
        string _sNoResultsText = "";

        bool _bIsFirstLoad = true;

        /// <summary>
        /// Passed to the fetch and to the adapter, so both use the same unit.
        /// </summary>
        Renvedor.Mobile.Helpers.DistanceType _dtDistanceType;

        /// <summary>
        /// Hook to store user search terms to be used when a user navigates 
        /// back and forth between the list and details.
        /// </summary>
        public string _sSearchTerm = "";
        /// <summary>
        /// Hook to store the location of the user's search
        /// </summary>
        public string _sSearchLocation = "";
        /// <summary>
        /// Hook to store the category of offers.
        /// </summary>
        public string _sCategory = "";
        /// <summary>
        /// Hook to store the distance for the offers.
        /// </summary>
        public int _iDistance = 25;
        /// <summary>
        /// Hook to store the type of offer.
        /// </summary>
        public string _sOfferType = "";

        Android.Views.View _vView;

        Android.Widget.ProgressBar _pbProgressBar;

        /// <summary>
        /// Picks the distance unit from the content profile. A non-null profile gives Miles,
        /// switched to Kilometers only when preferences are available and the stored unit is
        /// Metric. A null profile leaves the enum's default value.
        /// </summary>
        public OfferCouponsListFragment()
        {
            Renvedor.Mobile.Models.ContentProfile cpProfile = new Renvedor.Mobile.AL.Factories.ContentProfileFactory().Construct();


            if (cpProfile != null)
            {
                _dtDistanceType = Renvedor.Mobile.Helpers.DistanceType.Miles;

                if (cpProfile.IsPreferencesAvailable)
                {
                    App.Current.Preferences.UpdateContentProfile(cpProfile);
                    if (App.Current.Preferences.GetUserPreferences().Unit == Renvedor.Mobile.Models.UserPreference.Units.Metric)
                    {
                        _dtDistanceType = Renvedor.Mobile.Helpers.DistanceType.Kilometers;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole fetch on a new thread and posts every view change back through
        /// `RunOnUiThread`. Each post checks `Activity`, because the fragment may be detached by
        /// the time the thread gets there. Without a connection, nothing visible is changed.
        /// </summary>
        void LoadOffers()
        {
            try
            {
                new System.Threading.Thread(() =>
                {
                    if (new Renvedor.Mobile.AL.Factories.DeviceProfileFactory().Construct().HasConnection)
                    {
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                if (_pbProgressBar != null)
                                    _pbProgressBar.Visibility = Android.Views.ViewStates.Visible;
                            });
                        }

                        try
                        {

                            Renvedor.Mobile.Models.ObveTiaBLL sabObveTiaBLL = new Renvedor.Mobile.Models.ObveTiaBLL(new Renvedor.Mobile.AL.Factories.DeviceProfileFactory());

                            // With no location fix, both coordinates fall back to 0, so the query
                            // is sent for latitude 0, longitude 0.
                            double dLatitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
                            double dLongitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);

                            Renvedor.Mobile.Models.Coupons cCoupons =
                                sabObveTiaBLL.GetAssociatedCoupons(
                                "",
                                _iCouponID,
                                dLatitude,
                                dLongitude,
                                _iDistance,
                                _sCategory,
                                _sOfferType,
                                _sSearchTerm,
                                _sSearchLocation,
                                _dtDistanceType);

                            // When the result or its list is null, no UI update is posted, so the
                            // progress bar keeps whatever visibility it had.
                            if (cCoupons != null && cCoupons.CouponList != null)
                            {
                                if (Activity != null)
                                {
                                    // The adapter and `_lList` are replaced on the UI thread, so
                                    // UI callbacks such as `OnListItemClick` never see one updated
                                    // without the other.
                                    Activity.RunOnUiThread(() =>
                                    {
                                        _oAdapter.UpdateItems(cCoupons.CouponList);
                                        _lList = cCoupons.CouponList;
                                        _oAdapter.NotifyDataSetChanged();
                                    });

                                    // Posted after the previous action on the same UI queue, so it
                                    // runs after `_lList` already holds the new list. Example:
                                    // zero coupons hides the progress bar and shows
                                    // `_sNoResultsText`.
                                    Activity.RunOnUiThread(() =>
                                    {
                                        if (_pbProgressBar != null)
                                            _pbProgressBar.Visibility = Android.Views.ViewStates.Gone;

                                        if (_tvEmpty != null)
                                        {
                                            if (_lList != null && _lList.Count > 0)
                                            {
                                                _tvEmpty.Visibility = Android.Views.ViewStates.Gone;
                                            }
                                            else
                                            {
                                                _tvEmpty.Visibility = Android.Views.ViewStates.Visible;
                                                _tvEmpty.Text = _sNoResultsText;
                                            }
                                        }
                                    });
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // Any failure in the fetch hides the progress bar and shows the
                            // no-results text, just as an empty result would.
                            if (Activity != null)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    if (_pbProgressBar != null)
                                        _pbProgressBar.Visibility = Android.Views.ViewStates.Gone;

                                    if (_tvEmpty != null)
                                    {
                                        _tvEmpty.Visibility = Android.Views.ViewStates.Visible;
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
                }).Start();
            }
            catch (System.Exception)
            {
                // This catch covers only creating and starting the thread; the lambda body runs
                // later on that thread.
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                    });
                }
            }
        }

        /// <summary>
        /// Lets other code push a list in. It is ignored while not initialized or before the
        /// adapter exists. `UpdateItems` runs on the caller's thread, and only the notify and
        /// empty-view toggle are posted to the UI thread.
        /// </summary>
        public void UpdateListItems(
            System.Collections.Generic.List<Renvedor.Mobile.Models.Coupon> lCoupons,
            Renvedor.Mobile.Helpers.Position pCurrentPosition)
        {
            if (_bInitialized)
            {
                if (_oAdapter != null)
                {
                    _oAdapter.UpdateItems(lCoupons);
                    _lList = lCoupons;

                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            _oAdapter.NotifyDataSetChanged();

                            if (_tvEmpty != null)
                            {
                                if (_lList != null && _lList.Count > 0)
                                {
                                    _tvEmpty.Visibility = Android.Views.ViewStates.Gone;
                                }
                                else
                                {
                                    _tvEmpty.Visibility = Android.Views.ViewStates.Visible;
                                    _tvEmpty.Text = _sNoResultsText;
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Stores the current list as a serialized string under "Coupons", plus every filter value.
        /// `InitializeData` reads these same keys back, so renaming one here breaks the restore.
        /// </summary>
        public override void OnSaveInstanceState(Android.OS.Bundle bOutState)
        {
            string sCoupons = Renvedor.Mobile.Helpers.SerializationHelper.SerializeObject<System.Collections.Generic.List<Renvedor.Mobile.Models.Coupon>>(_lList);

            bOutState.PutString("Coupons", sCoupons);

            bOutState.PutInt("CouponID", _iCouponID);
            bOutState.PutString("SearchTerm", _sSearchTerm);
            bOutState.PutString("SearchLocation", _sSearchLocation);
            bOutState.PutString("Category", _sCategory);
            bOutState.PutInt("Distance", _iDistance);
            bOutState.PutString("OfferType", _sOfferType);
            bOutState.PutDouble("Latitude", _dLatitude != null ? (double)_dLatitude : 0.0);
            bOutState.PutDouble("Longitude", _dLongitude != null ? (double)_dLongitude : 0.0);

            base.OnSaveInstanceState(bOutState);
        }

        /// <summary>
        /// Restores state from one of two sources. A non-null bundle restores the list and filters
        /// and starts no fetch. Otherwise Arguments supply the filters, the no-results text is
        /// loaded, and offers are fetched if data exists. Int keys are applied only when nonzero,
        /// so missing keys keep defaults such as the distance of 25. String keys are assigned
        /// directly, so a missing key leaves that filter null.
        /// </summary>
        void InitializeData(Android.OS.Bundle bSavedInstanceState)
        {
            if (bSavedInstanceState != null)
            {
                string sSIntCoupons = bSavedInstanceState.GetString("Coupons");

                // An empty or missing "Coupons" string keeps the existing list rather than
                // replacing it with nothing.
                if (!string.IsNullOrEmpty(sSIntCoupons))
                {
                    _lList = Renvedor.Mobile.Helpers.SerializationHelper.DeserializeObject<System.Collections.Generic.List<Renvedor.Mobile.Models.Coupon>>(sSIntCoupons);
                }

                int iCouponID = bSavedInstanceState.GetInt("CouponID");
                if (iCouponID != 0) _iCouponID = iCouponID;

                _sSearchTerm = bSavedInstanceState.GetString("SearchTerm");

                _sSearchLocation = bSavedInstanceState.GetString("SearchLocation");

                _sCategory = bSavedInstanceState.GetString("Category");
                _sOfferType = bSavedInstanceState.GetString("OfferType");

                int iDistance = bSavedInstanceState.GetInt("Distance");
                if (iDistance != 0) _iDistance = iDistance;


                double dLatitude = bSavedInstanceState.GetDouble("Latitude");
                if (dLatitude != 0.0)
                    _dLatitude = dLatitude;

                double dLongitude = bSavedInstanceState.GetDouble("Longitude");
                if (dLongitude != 0.0)
                    _dLongitude = dLongitude;
            }
            else
            {
                if (Arguments != null)
                {
                    int iCouponID = Arguments.GetInt("CouponID");
                    if (iCouponID != 0) _iCouponID = iCouponID;

                    _sSearchTerm = Arguments.GetString("SearchTerm");

                    _sSearchLocation = Arguments.GetString("SearchLocation");

                    _sCategory = Arguments.GetString("Category");
                    _sOfferType = Arguments.GetString("OfferType");

                    int iDistance = Arguments.GetInt("Distance");
                    if (iDistance != 0) _iDistance = iDistance;

                    // Whatever value these reads return is applied only when nonzero, so a zero
                    // leaves the coordinate null.
                    double dLatitude = Arguments.GetInt("Latitude");
                    if (dLatitude != 0.0)
                        _dLatitude = dLatitude;

                    double dLongitude = Arguments.GetInt("Longitude");
                    if (dLongitude != 0.0)
                        _dLongitude = dLongitude;
                }

                _sNoResultsText = GetString(Resource.String.strNoOffersResultsText);

                // Get the Content Profile. we only need to load the offers if the
                // content profile is available (we have offers in our DB).
                Renvedor.Mobile.Models.ContentProfile cpProfile = new Renvedor.Mobile.AL.Factories.ContentProfileFactory().Construct();

                // `LoadOffers` uses `_oAdapter` once results arrive. On the first call from
                // `OnCreate`, the adapter is created only after this method returns.
                if (cpProfile.IsDataAvailable)
                {
                    LoadOffers();
                }
            }
        }

        /// <summary>
        /// `InitializeData` runs before the adapter is built, so the adapter starts with any list
        /// restored from the bundle. Setting the flag stops the first `OnResume` from initializing
        /// a second time.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            InitializeData(bSavedInstanceState);

            _bDataHasBeenUpdated = true;

            _oAdapter = new Renvedor.Mobile.AL.Offers.OfferCouponListAdapter(this, Activity, _lList, _dtDistanceType);

            ListAdapter = _oAdapter;
        }

        /// <summary>
        /// Always sets the title, then reloads only when the flag allows it. Either way, it marks
        /// the fragment as initialized so pushed updates are accepted again.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            Activity.SetTitle(Resource.String.menuOffersOffers);

            // if the data has been updated then we do not want to reload the offers.
            if (!_bDataHasBeenUpdated)
            {
                // Passing null forces the Arguments path, which may start another background
                // fetch. The lines below show the current list while that fetch runs.
                InitializeData(null);

                _oAdapter.UpdateItems(_lList);
                _oAdapter.NotifyDataSetChanged();

                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        if (_tvEmpty != null)
                        {
                            if (_lList != null && _lList.Count > 0)
                            {
                                _tvEmpty.Visibility = Android.Views.ViewStates.Gone;
                            }
                            else
                            {
                                _tvEmpty.Visibility = Android.Views.ViewStates.Visible;
                                _tvEmpty.Text = _sNoResultsText;
                            }
                        }
                    });
                }
            }

            // Cleared here so that a resume with no `OnCreate` or `OnPause` in between takes the
            // reload path.
            _bDataHasBeenUpdated = false;

            _bInitialized = true;
        }

        /// <summary>
        /// Blocks `UpdateListItems` while paused and makes the next `OnResume` skip reloading.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            _bDataHasBeenUpdated = true;

            _bInitialized = false;
        }

        /// <summary>
        /// Builds the list view and works out whether a details pane is on screen. The empty-state
        /// toggle runs only when `_tvEmpty` is non-null.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater iInflater, Android.Views.ViewGroup vgContainer, Android.OS.Bundle bSavedInstanceState)
        {
            _vView = iInflater.Inflate(Resource.Layout.list_offers, vgContainer, false);

            Android.Views.View secondaryFragment = Activity.FindViewById(Resource.Id.secondaryFragment);
            // Dual pane is true only when the activity's layout has a `secondaryFragment` view and
            // that view is Visible; a Gone or missing view gives single pane.
            IsDualPane = secondaryFragment != null && secondaryFragment.Visibility == Android.Views.ViewStates.Visible;

            _pbProgressBar = (Android.Widget.ProgressBar)_vView.FindViewById(Resource.Id.pbProgressBar);

            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    if (_tvEmpty != null)
                    {
                        if (_lList != null && _lList.Count > 0)
                        {
                            _tvEmpty.Visibility = Android.Views.ViewStates.Gone;
                        }
                        else
                        {
                            _tvEmpty.Visibility = Android.Views.ViewStates.Visible;
                            _tvEmpty.Text = _sNoResultsText;
                        }
                    }
                });
            }

            AnalyticsScreenName = "Offers";

            _bInitialized = true;

            return _vView;
        }

        void SearchClick(Android.Views.InputMethods.InputMethodManager immManager)
        {
        }

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        /// <summary>
        /// Opens details for the tapped coupon. The position indexes `_lList`, so it must match the
        /// adapter's order. The ID is passed both to the constructor and in Arguments under
        /// "CouponID", the key that fragment type's own `InitializeData` reads.
        /// </summary>
        public override void OnListItemClick(Android.Widget.ListView lvListView, Android.Views.View vView, int iPosition, long lID)
        {
            Renvedor.Mobile.Models.Coupon cCoupon = _lList[iPosition];

            OfferDetailsFragment cdfFrag = new OfferDetailsFragment(cCoupon.CouponID);
            Android.OS.Bundle bBundle = new Android.OS.Bundle();
            bBundle.PutInt("CouponID", cCoupon.CouponID);

            cdfFrag.Arguments = bBundle;

            // In dual pane the details go beside the list; otherwise they replace it in the main
            // container.
            if (IsDualPane) LoadSecondaryFragment(cdfFrag);
            else LoadMainFragment(cdfFrag);
        }
    }
}
