/*
 * Binds a list of campground models to list rows. Each row's layout is inflated once per recycled
 * view, and its child views are cached in a holder stored as a view tag. Every GetView call
 * refreshes the row: it re-tags the item position on the map and reservation buttons, then sets
 * the filter-match opacity, thumbnail, name, city and a rounded distance phrase. Click handlers
 * are attached only when a row is first inflated, and they find the current item through that
 * position tag. When a display position is supplied, the constructor and UpdateItems have the
 * campground business layer fill in nearby status and distances. Reservation clicks log an
 * analytics event and pass a tracking URL to the owning fragment; map clicks open a map fragment
 * centred on the row's coordinates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Android.Content;
using Android.Content.Res;
using Android.Gms.Analytics;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;

using Android.App;
using Android.Views;
using Android.Views.InputMethods;

using UrlImageViewHelper;

using Renvedor.Mobile.Models;
using Renvedor.AndroidApp;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Helpers;

namespace Renvedor.Mobile.AL.Campground
{
    /// <summary>
    /// Rows come from _lCampgrounds, which may be null; Count and the indexer treat a null list as
    /// empty rather than throwing.
    /// </summary>
    public class CampListAdapter : BaseAdapter<Renvedor.Mobile.Models.Campground>
    {
        #region -- Events --

        /// <summary>
        /// Callback contract that takes the reservation URL built by the reserve button handler in
        /// GetView.
        /// </summary>
        public interface OnReserveButtonClick
        {
            void OnReserveButtonClick(string sUrl);
        }

        #endregion

        #region -- Private Properties --

        /// <summary>
        /// Used for the inflater lookup, toasts, string lookups and drawable resources.
        /// </summary>
        private Context _cContext;
        private LayoutInflater _liInflater;
        /// <summary>
        /// Owning fragment: it receives the reservation URL and loads the map fragment when a row
        /// button is clicked.
        /// </summary>
        private CampListFragment _clfFragment;
        /// <summary>
        /// Read at click time to choose the referral tag and analytics screen name; UpdateListType
        /// can change it after rows already exist.
        /// </summary>
        private CampListFragment.ListTypes _ltListType;
        /// <summary>
        /// Picks kilometre or mile wording for the distance text and is passed to the nearby-status
        /// calculation.
        /// </summary>
        private DistanceType _dtDistanceType;
        /// <summary>
        /// Origin for distances; when null, no distances are computed and map clicks leave the
        /// display position out of the fragment arguments.
        /// </summary>
        private Position _pDisplayPosition;
        /// <summary>
        /// Search adds the phrase " from your search" to distance text; NoLocation hides the
        /// distance view entirely.
        /// </summary>
        private CampListFragment.DisplayPositionTypes _dptDisplayPositionType;

        /// <summary>
        /// The constructor and UpdateItems replace this by reference, so the adapter works on the
        /// caller's own list instance.
        /// </summary>
        private List<Renvedor.Mobile.Models.Campground> _lCampgrounds = new List<Renvedor.Mobile.Models.Campground>();
        #endregion

        #region -- Contructors --

        public CampListAdapter(CampListFragment clfFragment, Context cContext, List<Renvedor.Mobile.Models.Campground> lCampgrounds, CampListFragment.ListTypes ltListType, DistanceType dtDistanceType, Position pDisplayPosition, CampListFragment.DisplayPositionTypes dptDisplayPositionType)
        {
            _cContext = cContext;

            _lCampgrounds = lCampgrounds;

            _clfFragment = clfFragment;

            _ltListType = ltListType;

            _dtDistanceType = dtDistanceType;

            // Looked up once here so each GetView call can inflate rows without another system
            // service lookup.
            _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);

            _pDisplayPosition = pDisplayPosition;
            _dptDisplayPositionType = dptDisplayPositionType;

            // Distances and nearby status are written onto the campground objects in the shared
            // list, with the final argument true, before any row is drawn.
            if (pDisplayPosition != null)
            {
                IContentProfileFactory cContentProfileFactory = new ContentProfileFactory();
                CampgroundsBLL cbllCampgrounds = new CampgroundsBLL(cContentProfileFactory.Construct());
                cbllCampgrounds.PopulateNearbyStatus(_lCampgrounds, pDisplayPosition, dtDistanceType, true);
            }
        }

        #endregion

        #region -- Methods --

        /// <summary>
        /// Reuses vConvertView when the list view offers one, otherwise inflates and wires a new
        /// row, then binds all per-item values. A recycled row only gets its holder back and its
        /// button position tags rewritten.
        /// </summary>
        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {
            View vView = vConvertView;
            CampListViewHolder civHolder = null;

            // Throws if the list is null or iPosition is out of range; Count keeps normal
            // list-view calls in range.
            Renvedor.Mobile.Models.Campground cCampground = _lCampgrounds[iPosition];

            // For a null item the convert view is returned untouched, which may be null.
            if (cCampground != null)
            {
                if (vView == null)
                {
                    // Passing false for attachToRoot lets the parent ListView add the row itself
                    // while still using its layout parameters.
                    vView = _liInflater.Inflate(Resource.Layout.camp_item, vgParent, false);

                    civHolder = new CampListViewHolder();
                    civHolder.rlCampList = (RelativeLayout)vView.FindViewById(Resource.Id.rlCampList);
                    civHolder.ivImageView = (ImageView)vView.FindViewById(Resource.Id.ivCampListImage);
                    civHolder.btnMap = (ImageButton)vView.FindViewById(Resource.Id.ibCampListMapButton);
                    civHolder.btnReserve = (ImageButton)vView.FindViewById(Resource.Id.ibCampListReserveButton);
                    civHolder.tvName = (TextView)vView.FindViewById(Resource.Id.tvCampListName);
                    civHolder.tvLocation = (TextView)vView.FindViewById(Resource.Id.tvCampListLocation);
                    civHolder.tvDistance = (TextView)vView.FindViewById(Resource.Id.tvCampListDistance);

                    civHolder.CampgroundID = Convert.ToInt32(cCampground.CampgroundID);

                    // Stored under the layout resource ID as the key so it cannot clash with the
                    // per-button position tags, which use the button IDs as keys.
                    vView.SetTag(Resource.Layout.camp_item, civHolder);

                    if (civHolder.btnReserve != null)
                    {
                        // The reserve button is shown and given a click handler only when the
                        // campground allows reservations.
                        if (!cCampground.ActivateReservations)
                        {
                            civHolder.btnReserve.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            civHolder.btnReserve.Visibility = ViewStates.Visible;

                            // This handler reads the item through the button's position tag at
                            // click time rather than using the campground captured when the row
                            // was built.
                            civHolder.btnReserve.Click += delegate(object sender, EventArgs e)
                            {
                                DeviceProfileFactory dfFactory = new DeviceProfileFactory();
                                DeviceProfile dpDeviceProfile = dfFactory.Construct();

                                // Without a connection, the handler shows a short toast and stops
                                // before logging analytics or building a URL.
                                if (!dpDeviceProfile.HasConnection)
                                {
                                    Toast.MakeText(_cContext, _cContext.GetString(Resource.String.L_MobileActionsNotPossible), ToastLength.Short).Show();
                                    return;
                                }

                                var btnReserve = sender as ImageButton;
                                if (btnReserve != null)
                                {
                                    // The tag is rewritten on every bind further down, so it holds
                                    // the index of the item the row currently shows.
                                    var oReserveTag = (CampListPostion)btnReserve.GetTag(Resource.Id.ibCampListReserveButton);
                                    if (oReserveTag != null)
                                    {
                                        int iTagPosition = oReserveTag.Position;
                                        Renvedor.Mobile.Models.Campground cCampList = _lCampgrounds[iTagPosition];

                                        string sReferral = "";
                                        string sScreenName = "";

                                        // Maps the list type to a referral value and a screen
                                        // name. NearbyMap shares the "Nearby" screen name but has
                                        // its own referral, and any other type leaves both empty.
                                        if (_ltListType == CampListFragment.ListTypes.Favorite)
                                        {
                                            sReferral = "favorite_listings";
                                            sScreenName = "Favorite";
                                        }
                                        else if (_ltListType == CampListFragment.ListTypes.Find)
                                        {
                                            sReferral = "search_listings";
                                            sScreenName = "Search";
                                        }
                                        else if (_ltListType == CampListFragment.ListTypes.MapList)
                                        {
                                            sReferral = "map_listings";
                                            sScreenName = "Map";
                                        }
                                        else if (_ltListType == CampListFragment.ListTypes.Nearby)
                                        {
                                            sReferral = "nearby_listings";
                                            sScreenName = "Nearby";
                                        }
                                        else if (_ltListType == CampListFragment.ListTypes.NearbyMap)
                                        {
                                            sReferral = "nearby_map_listings";
                                            sScreenName = "Nearby";
                                        }
                                        else if (_ltListType == CampListFragment.ListTypes.Recent)
                                        {
                                            sReferral = "recent_listings";
                                            sScreenName = "Recent";
                                        }

                                        try
                                        {
                                            // Logs an event with the screen name as category, a
                                            // fixed action and the campground alias as label; any
                                            // exception is rethrown to the caller.
                                            App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
                                                .SetCategory(sScreenName)
                                                .SetAction("Button Click: Book Now")
                                                .SetLabel(cCampList.Alias)
                                                .Build());
                                        }
                                        catch (Exception)
                                        {
                                            throw;
                                        }

                                        // The alias is the path segment, and the campaign value is
                                        // already percent-encoded (%20 is a space). For a Find
                                        // list this yields utm_content=search_listings, with
                                        // utm_term left empty.
                                        string sURL = string.Format("https://m.renvedor.com/campgrounds/{0}/reserve/?utm_campaign={1}&utm_source={2}&utm_medium={3}&utm_content={4}&utm_term={5}", cCampList.Alias, "renvedor%20app%20referrals", "mobileapp", "android", sReferral, "");
                                        // The fragment decides how the URL is opened.
                                        _clfFragment.OnReserveButtonClick(sURL);
                                    }
                                }
                            };
                        }
                    }

                    if (civHolder.btnMap != null)
                    {
                        // Same pattern as the reserve handler: connection check, then item lookup
                        // through the button's position tag.
                        civHolder.btnMap.Click += delegate(object sender, EventArgs e)
                        {
                            DeviceProfileFactory dfFactory = new DeviceProfileFactory();
                            DeviceProfile dpDeviceProfile = dfFactory.Construct();

                            if (!dpDeviceProfile.HasConnection)
                            {
                                Toast.MakeText(_cContext, _cContext.GetString(Resource.String.L_MobileActionsNotPossible), ToastLength.Short).Show();
                                return;
                            }

                            var btnMap = sender as ImageButton;
                            if (btnMap != null)
                            {
                                var oMapTag = (CampListPostion)btnMap.GetTag(Resource.Id.ibCampListMapButton);
                                if (oMapTag != null)
                                {
                                    int iTagPosition = oMapTag.Position;
                                    Renvedor.Mobile.Models.Campground cCampList = _lCampgrounds[iTagPosition];

                                    CampMapFragment cmfMapFragment = new CampMapFragment();

                                    Bundle bundle = new Bundle();

                                    // The display position and its type travel as serialized
                                    // strings under the keys "DisplayPosition" and
                                    // "DisplayPositionType", and only when a position exists.
                                    if (_pDisplayPosition != null)
                                    {
                                        string sDisplayPosition = SerializationHelper.SerializeObject<Position>(_pDisplayPosition);
                                        bundle.PutString("DisplayPosition", sDisplayPosition);

                                        // -- Add display type --
                                        string sDisplayPositionType = SerializationHelper.SerializeObject<CampListFragment.DisplayPositionTypes>(_dptDisplayPositionType);
                                        bundle.PutString("DisplayPositionType", sDisplayPositionType);
                                    }
                                    // Coordinates are converted to double for the bundle; the map
                                    // fragment receives them as "Latitude" and "Longitude".
                                    bundle.PutDouble("Latitude", Convert.ToDouble(cCampList.Latitude));
                                    bundle.PutDouble("Longitude", Convert.ToDouble(cCampList.Longitude));

                                    cmfMapFragment.Arguments = bundle;
                                    _clfFragment.LoadFragment(cmfMapFragment);
                                }
                            }
                        };
                    }
                }
                else
                {
                    // A recycled row brings back the holder created when it was first inflated.
                    civHolder = (CampListViewHolder)vView.GetTag(Resource.Layout.camp_item);
                }

                // Rewritten on every bind so that handlers attached once at inflation act on
                // whichever item this row now shows.
                if (civHolder.btnMap != null)
                {
                    // -- Set position for the click event --
                    civHolder.btnMap.SetTag(Resource.Id.ibCampListMapButton, new CampListPostion() { Position = iPosition });
                }

                if (civHolder.btnReserve != null)
                {
                    // -- Set position for the click event --
                    civHolder.btnReserve.SetTag(Resource.Id.ibCampListReserveButton, new CampListPostion() { Position = iPosition });
                }

                // -- Display matching results -- 
                if (civHolder.rlCampList != null)
                {
                    // IsFilterMatch is nullable: true gives full opacity, false dims the row to
                    // 40%, and null (no filter result) also gives full opacity.
                    if (cCampground.IsFilterMatch != null)
                    {
                        if (cCampground.IsFilterMatch.Value)
                        {
                            // -- Light up everything! --
                            AlphaHelper.SetAlpha(1.0f, civHolder.rlCampList);
                        }
                        else
                        {
                            // -- Lower opacity  of non-matching results results--
                            AlphaHelper.SetAlpha(.40f, civHolder.rlCampList);
                        }
                    }
                    else
                    {
                        AlphaHelper.SetAlpha(1.0f, civHolder.rlCampList);
                    }
                }

                if (civHolder.ivImageView != null)
                {
                    Resources res = _cContext.Resources;

                    // A remote thumbnail is requested with crop parameters and the default image
                    // as placeholder. The cache lifetime is 24*60*60*1000 = 86,400,000 ms, one
                    // day, and the handler receives the campground.
                    if (!string.IsNullOrEmpty(cCampground.CampgroundImage))
                    {
                        UrlCampImageViewHelperHandler tvHandler = new UrlCampImageViewHelperHandler(_cContext, cCampground);

                        civHolder.ivImageView.SetUrlDrawable(
                            "https://renvedor.com/" + cCampground.CampgroundImage + "?width=100&height=100&mode=crop&quality=60",
                            Resource.Drawable.default_image,
                            24 * 60 * 60 * 1000,
                            tvHandler);
                    }
                    else if (cCampground.IsFavorite)
                    {
                        // A favourite with no image gets the blank image with a heart layered on
                        // top; alpha 128 of 255 draws the heart at about half opacity.
                        Drawable[] aLayers = { res.GetDrawable(Resource.Drawable.blank_listing_image), res.GetDrawable(Resource.Drawable.map_heart_bw) };
                        aLayers[1].SetAlpha(128);

                        LayerDrawable ldBlank = new LayerDrawable(aLayers);
                        civHolder.ivImageView.SetImageDrawable(ldBlank);
                    }
                    else
                    {
                        // Any other campground without an image shows the plain blank image.
                        civHolder.ivImageView.SetImageDrawable(res.GetDrawable(Resource.Drawable.blank_listing_image));
                    }
                }

                if (civHolder.tvName != null)
                {
                    civHolder.tvName.Text = cCampground.Name;
                }

                if (civHolder.tvLocation != null)
                {
                    // Shows "City, Code"; a missing part leaves an empty side around the comma.
                    civHolder.tvLocation.Text = cCampground.City + ", " + cCampground.StateProvinceCode;
                }

                // Normally gives e.g. "miles away". For Search it becomes "miles from your
                // search", and sAdditionalInfo carries " from your search" into the under-one
                // phrase.
                string sDistanceTerm = (_dtDistanceType == DistanceType.Kilometers) ? "kms" : "miles";
                sDistanceTerm += " away";

                string sAdditionalInfo = "";
                if (_dptDisplayPositionType == CampListFragment.DisplayPositionTypes.Search)
                {
                    sAdditionalInfo = " from your search";
                    sDistanceTerm = ((_dtDistanceType == DistanceType.Kilometers) ? "kms" : "miles") + sAdditionalInfo;
                }

                if (civHolder.tvDistance != null)
                {
                    // A distance of zero or below means none was computed, so the view is hidden;
                    // NoLocation hides it even when a distance exists.
                    if (cCampground.DistanceFromCurrentLocation > 0)
                    {
                        if (_dptDisplayPositionType == CampListFragment.DisplayPositionTypes.NoLocation)
                        {
                            civHolder.tvDistance.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            civHolder.tvDistance.Visibility = ViewStates.Visible;

                            // Convert.ToInt32 rounds half to even, so positive values up to 0.5
                            // give 0. For example 0.4 km in Search mode shows "Less than a km away
                            // from your search."
                            if (Convert.ToInt32(cCampground.DistanceFromCurrentLocation) == 0)
                            {
                                civHolder.tvDistance.Text = string.Format("Less than a {0} away{1}.", _dtDistanceType == DistanceType.Kilometers ? "km" : "mile", sAdditionalInfo);
                            }
                            else if (cCampground.DistanceFromCurrentLocation < 100)
                            {
                                // Convert.ToInt16 rounds, so 42.6 miles shows "About 43 miles
                                // away."
                                civHolder.tvDistance.Text = string.Format("About {0} {1}.", Convert.ToInt16(cCampground.DistanceFromCurrentLocation), sDistanceTerm);
                            }
                            else if (cCampground.DistanceFromCurrentLocation < 150)
                            {
                                // Distances from 100 up to just under 150 share one fixed phrase,
                                // as do 150 up to just under 200 below.
                                civHolder.tvDistance.Text = string.Format("More than 100 {0}.", sDistanceTerm);
                            }
                            else if (cCampground.DistanceFromCurrentLocation < 200)
                            {
                                civHolder.tvDistance.Text = string.Format("More than 150 {0}.", sDistanceTerm);
                            }
                            else
                            {
                                // From 200 up, the value is rounded to the nearest hundred; for
                                // example 340 becomes "More than 300 miles away."
                                civHolder.tvDistance.Text = string.Format("More than {0} {1}.", RoundValueToNearst100(cCampground.DistanceFromCurrentLocation), sDistanceTerm);
                            }
                        }
                    }
                    else
                    {
                        civHolder.tvDistance.Visibility = ViewStates.Gone;
                    }
                }
            }

            return vView;
        }

        /// <summary>
        /// Math.Round uses banker's rounding here: 250 gives 2.5, which rounds to 2 and returns
        /// 200, while 350 gives 3.5, which rounds to 4 and returns 400. Positive values below 50
        /// would round to 0 and are raised to 100, e.g. 30 returns 100.
        /// </summary>
        private int RoundValueToNearst100(double dValue)
        {
            int iValue = (int)Math.Round(dValue / 100);

            if (dValue > 0 && iValue == 0)
            {
                iValue = 1;
            }

            return iValue * 100;
        }

        /// <summary>
        /// The position doubles as the ID, so IDs follow list order, not campground identity.
        /// </summary>
        public override long GetItemId(int iPosition)
        {
            return iPosition;
        }

        #endregion

        #region -- Properties --

        /// <summary>
        /// A null list counts as empty, so the list view asks for no rows.
        /// </summary>
        public override int Count
        {
            get
            {
                if (_lCampgrounds != null)
                {
                    return _lCampgrounds.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns null for a null list; an out-of-range index still throws from the list.
        /// </summary>
        public override Renvedor.Mobile.Models.Campground this[int iPosition]
        {
            get
            {
                if (_lCampgrounds != null)
                {
                    return _lCampgrounds[iPosition];
                }

                return null;
            }
        }

        /// <summary>
        /// Replaces the list and display settings, then recomputes nearby status on the new list
        /// with the stored distance type when a position is given. Nothing here redraws rows; new
        /// values appear when the list view next calls GetView.
        /// </summary>
        public void UpdateItems(List<Renvedor.Mobile.Models.Campground> lList, Position pDisplayPosition, CampListFragment.DisplayPositionTypes dptDisplayPositionType)
        {
            _lCampgrounds = lList;

            _pDisplayPosition = pDisplayPosition;
            _dptDisplayPositionType = dptDisplayPositionType;

            if (_pDisplayPosition != null)
            {
                IContentProfileFactory cContentProfileFactory = new ContentProfileFactory();
                CampgroundsBLL cbllCampgrounds = new CampgroundsBLL(cContentProfileFactory.Construct());
                cbllCampgrounds.PopulateNearbyStatus(_lCampgrounds, _pDisplayPosition, _dtDistanceType, true);
            }
        }

        /// <summary>
        /// Takes effect on the next reserve click because the handler reads the field at click
        /// time.
        /// </summary>
        public void UpdateListType(CampListFragment.ListTypes ltListType)
        {
            _ltListType = ltListType;
        }

        /// <summary>
        /// Campground list item view holder.
        /// </summary>
        public class CampListViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// Gets or sets the row layout for the list item.
            /// </summary>
            /// <value>The row layout.</value>
            public RelativeLayout rlCampList
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the image view.
            /// </summary>
            /// <value>The image view.</value>
            public ImageView ivImageView
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the text view.
            /// </summary>
            /// <value>The text view.</value>
            public TextView tvName
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the map button.
            /// </summary>
            /// <value>The map button.</value>
            public ImageButton btnMap
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the reserve button.
            /// </summary>
            /// <value>The reserve button.</value>
            public ImageButton btnReserve
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the text view.
            /// </summary>
            /// <value>The text view.</value>
            public TextView tvLocation
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the text view.
            /// </summary>
            /// <value>The text view.</value>
            public TextView tvDistance
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the campground identifier.
            /// </summary>
            /// <value>The campground identifier.</value>
            public int CampgroundID
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored with View.SetTag, as the holder class
        /// also does; it carries the row index that the button handlers read.
        /// </summary>
        public class CampListPostion : Java.Lang.Object
        {
            public int Position
            {
                get;
                set;
            }
        }

        #endregion
    }
}
