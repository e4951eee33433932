/*
 * Shows a campground's amenities in a grid with two sections: common amenities built from fixed
 * fields, and optional additional amenities built from a free list of items. The campground id
 * comes from the constructor, or is restored from the saved state bundle in OnCreate. OnCreate
 * then loads the campground through the business layer and fills both item lists, so they are
 * ready before OnCreateView runs. OnCreateView wraps the lists in adapters, adds them as named
 * sections of one SeparatedListAdapter, and hides the reservation request layout when the details
 * pane is visible beside it. If the id is zero, no data is available, or the campground is not
 * found, the lists stay null and the grid shows an empty Amenities section.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;

namespace Renvedor.AndroidApp
{
    public class CampAmenitiesFragment : FragmentBase
    {
        /// <summary>
        /// Section adapter for the grid, rebuilt on every OnCreateView from the lists built in
        /// InitializeData.
        /// </summary>
        private SeparatedListAdapter    _oAdapter;
        /// <summary>
        /// Zero means no campground, and InitializeData then loads nothing. The value is saved and
        /// restored under the "CampgroundID" key.
        /// </summary>
        private int                     _iCampgroundID;
        private Renvedor.Mobile.Models.Campground _cCampground;
        /// <summary>
        /// Common amenity items, null until InitializeData finds the campground.
        /// </summary>
        private List<CampAmenityItem>   _lList;
        /// <summary>
        /// Additional amenity items, null until InitializeData finds the campground. Their section
        /// is shown only when this list is non-empty.
        /// </summary>
        private List<CampAmenityItem>   _lListAdditional;

        /// <summary>
        /// Leaves the id at zero, so OnCreate must restore it from the saved bundle for the
        /// fragment to show any data.
        /// </summary>
        public CampAmenitiesFragment()
        {
        }

        public CampAmenitiesFragment(int iCampgroundID)
        {
            _iCampgroundID = iCampgroundID;
        }

        /// <summary>
        /// Loads the campground and builds both lists only when the id is nonzero, the content
        /// profile reports data available, and the lookup returns a campground. Any failed check
        /// leaves the fields as they were. The list builders read _cCampground without a null
        /// check, so they must only be called after it is set.
        /// </summary>
        private void InitializeData()
        {
            if (_iCampgroundID != 0)
            {
                ContentProfile  cProfile    = new ContentProfileFactory().Construct();
                if (cProfile.IsDataAvailable)
                {
                    CampgroundsBLL  cBLL    = new CampgroundsBLL(cProfile);
                    _cCampground = cBLL.GetCampground(_iCampgroundID);
                    if (_cCampground != null)
                    {
                        _lList              = GetCommonAmenities();
                        _lListAdditional    = GetAdditionalAmenities();
                    }
                }
            }
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // Keeps the id so a fragment recreated through the parameterless constructor can
            // reload the same campground.
            bOutState.PutInt("CampgroundID", _iCampgroundID);

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            // A nonzero id from the constructor takes precedence, so the bundle is only read when
            // the id is still zero.
            if (bSavedInstanceState != null && _iCampgroundID == 0)
            {
                _iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
            }

            // Runs here so the lists already exist when OnCreateView builds the adapters.
            InitializeData();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Set on every resume, so the title is restored when this fragment returns to the
            // front.
            Activity.SetTitle(Resource.String.title_fragment_amenities);
        }

        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View        oView    	= iInflater.Inflate(Resource.Layout.CampAmenitiesFragment, vgContainer, false);
            View        oDetails	= Activity.FindViewById(Resource.Id.layCampDetails);
            // Dual pane is detected by the activity's details layout being present and visible,
            // not by screen size.
            IsDualPane				= oDetails != null && oDetails.Visibility == ViewStates.Visible;

            LinearLayout lin = oView.FindViewById<LinearLayout>(Resource.Id.laySendReservationRequestClicked);
            // In dual pane the reservation request layout is hidden, and it stays visible
            // otherwise.
            if (lin != null && IsDualPane)
            {
                lin.Visibility = ViewStates.Gone;
            }

            this._oAdapter = new SeparatedListAdapter(Activity);
            GridView gvList = (GridView)oView.FindViewById(Resource.Id.gvAmenities);
            if (gvList != null)
            {
                // A null list becomes an empty one, so the Amenities section is always added when
                // the grid exists, even when loading failed.
                CampAmenityAdapter      oAdapter    = new CampAmenityAdapter(Activity, this._lList ?? new List<CampAmenityItem>());
                this._oAdapter.AddSection("Amenities", oAdapter);

                // The Additional Amenities section is left out entirely when that list is null or
                // empty.
                if (this._lListAdditional != null && this._lListAdditional.Count > 0)
                {
                    CampAmenityAdditionalAdapter       oAdapterAdditional    = new CampAmenityAdditionalAdapter(Activity, this._lListAdditional);
                    this._oAdapter.AddSection("Additional Amenities", oAdapterAdditional);
                }
                
                // If the layout has no gvAmenities grid, the section adapter is created but never
                // attached.
                gvList.Adapter    = this._oAdapter;
            }
            
            // Falls back to an empty alias, giving "Amenities: " when the campground was not
            // loaded.
            AnalyticsScreenName = "Amenities: " + (this._cCampground != null ? this._cCampground.Alias : "");

            return oView;
        }

        /// <summary>
        /// Makes one item per entry in CampgroundAmenities.Items, in that order. Each item takes
        /// its title from Item, has no detail text, and uses the same image.
        /// </summary>
        private List<CampAmenityItem> GetAdditionalAmenities()
        {
            List<CampAmenityItem>   lis = new List<CampAmenityItem>();
            CampAmenityItem         ami;
            var                     txt = "";
            var                     img = 0;

            foreach (AmenityItem a in this._cCampground.CampgroundAmenities.Items)
            {
                var     tit = a.Item;
                txt         = null;
                img         = Resource.Drawable.pMarkAmenitiesHasMarbelle;

                ami         = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }
            
            return lis;
        }
        
        /// <summary>
        /// Adds an item for each amenity field that Convert.ToBoolean treats as true, such as a
        /// nonzero number, in the fixed order below. Charge-aware fields append "($)" when equal to
        /// Amenities.AMENITY_CHARGE and otherwise keep a trailing space: a chargeable Wi-Fi value
        /// gives "Wi-Fi ($)", and any other true value gives "Wi-Fi ".
        /// </summary>
        private List<CampAmenityItem> GetCommonAmenities()
        {
            List<CampAmenityItem>   lis = new List<CampAmenityItem>();
            CampAmenityItem         ami;
            var                     txt = "";
            var                     img = 0;

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.MaxAmp))
            {
                var tit	= "Max Amp";
                // Max Amp is the only entry besides Max Length that has detail text, which is the
                // raw value (50 shows as "50").
                txt     = this._cCampground.CampgroundAmenities.MaxAmp.ToString();
                img     = Resource.Drawable.pMarkAmenitiesAmp;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.MaxLength))
            {
                var tit = "Max Length";
                // An apostrophe is appended as a feet mark, so 40 shows as "40'".
                txt     = this._cCampground.CampgroundAmenities.MaxLength.ToString() + "'";
                img     = Resource.Drawable.pMarkAmenitiesMaxLenth;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.WirelessInternet))
            {
                var tit = "Wi-Fi " + (this._cCampground.CampgroundAmenities.WirelessInternet == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesWiFi;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.CableTv))
            {
                var tit = "Cable TV " + (this._cCampground.CampgroundAmenities.CableTv == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesCatle;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.Pool))
            {
                // The pool has no charge marker. Its title shows either year-round or an
                // open–close range, formatted "M/d" with no year or leading zeros.
                var tit	= "Pool " + (this._cCampground.CampgroundAmenities.PoolOpenAllYear ? "(Open Year-Round)" : "(" + this._cCampground.CampgroundAmenities.PoolOpenDate.ToString("M/d") + " - " + this._cCampground.CampgroundAmenities.PoolCloseDate.ToString("M/d") + ")");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesPool;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.HotTubSauna))
            {
                var tit = "Hot Tub / Sauna " + (this._cCampground.CampgroundAmenities.HotTubSauna == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesHotTub;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.SnackbarFood))
            {
                var tit	= "Snack Bar " + (this._cCampground.CampgroundAmenities.SnackbarFood == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesSnackbar;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.LpGas))
            {
                var tit	= "Propane " + (this._cCampground.CampgroundAmenities.LpGas == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesPropane;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            // Kamping Kitchen and Pavilion get fixed titles with no charge marker.
            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.KampingKitchen))
            {
                var tit = "Kamping Kitchen";
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesKampKitchen;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.Fishing))
            {
                var tit	= "Fishing " + (this._cCampground.CampgroundAmenities.Fishing == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesFishing;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.MiniGolf))
            {
                var tit	= "Mini Golf " + (this._cCampground.CampgroundAmenities.MiniGolf == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesMiniGolf;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.Firewood))
            {
                var tit	= "Firewood " + (this._cCampground.CampgroundAmenities.Firewood == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesFirewood;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.Pavilion))
            {
                var tit = "Pavilion";
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesPavilion;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.BicycleRentals))
            {
                var tit	= "Bike Rentals " + (this._cCampground.CampgroundAmenities.BicycleRentals == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesBikeRent;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            // Tour Shuttle is the last item, so it appears at the end of the common section.
            if (Convert.ToBoolean(this._cCampground.CampgroundAmenities.ToursShuttle))
            {
                var tit	= "Tour Shuttle " + (this._cCampground.CampgroundAmenities.ToursShuttle == Amenities.AMENITY_CHARGE ? "($)" : "");
                txt     = null;
                img     = Resource.Drawable.pMarkAmenitiesToursShuttle;

                ami     = new CampAmenityItem(tit, txt, img);
                lis.Add(ami);
            }

            return lis;
        }
    }
}
