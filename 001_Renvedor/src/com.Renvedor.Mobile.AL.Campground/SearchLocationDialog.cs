/*
 * Shows a list of search locations, each with its location text and its count of nearby
 * campgrounds, and reports the tapped location through an event before closing itself. The list
 * travels as a serialized string under the key "SearchLocations". It is read from the fragment
 * arguments on first creation, or from the saved state when the dialog is recreated, and
 * OnSaveInstanceState writes it back under that key. OnCreateView hands the same list instance to
 * a SearchLocationListAdapter and hooks the item click, so a clicked position indexes exactly the
 * row the adapter drew.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;

using Android.App;
using Android.Views;
using Android.Views.InputMethods;

using Renvedor.Mobile.Models;
using Renvedor.AndroidApp;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Helpers;

namespace Renvedor.Mobile.AL.Campground
{
    public class SearchLocationDialog : RenvedorDialog
    {

        #region -- Properties --

        /// <summary>
        /// Holds the locations shown. It stays null when no serialized list was supplied, and then
        /// OnCreateView attaches no adapter and no click handler.
        /// </summary>
        protected List<SearchLocation> _lObjects { get; set; }

        #endregion

        #region -- Gereric Controls Events --

        public SearchLocationDialog()
        {
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // Written under the same key OnCreate reads, so a recreated dialog can restore the
            // list.
            string sSearchLocations = SerializationHelper.SerializeObject<List<SearchLocation>>(_lObjects);
            bOutState.PutString("SearchLocations", sSearchLocations);

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            // A non-null bundle means the dialog is being recreated, so the saved state is the
            // source instead of Arguments.
            if (bSavedInstanceState != null)
            {
                // Fills the list only while it is still null, so a list already held in memory is
                // kept.
                if (_lObjects == null)
                {
                    string sSearchLocations = bSavedInstanceState.GetString("SearchLocations");
                    // A missing or empty string leaves the list null.
                    if (!string.IsNullOrEmpty(sSearchLocations))
                    {
                        _lObjects = SerializationHelper.DeserializeObject<List<SearchLocation>>(sSearchLocations);
                    }
                }
            }
            else
            {
                // First creation: the caller is expected to have put the serialized list into
                // Arguments.
                if (_lObjects == null && Arguments != null)
                {
                    string sSearchLocations = Arguments.GetString("SearchLocations");
                    if (!string.IsNullOrEmpty(sSearchLocations))
                    {
                        _lObjects = SerializationHelper.DeserializeObject<List<SearchLocation>>(sSearchLocations);
                    }
                }
            }

            base.OnCreate(bSavedInstanceState);
        }

        /// <summary>
        /// Initializes the elements of the UI.
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="bSavedInstanceState">Saved intanec state.</param>
        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            // Removes the dialog title bar. Android requires window features to be requested
            // before the window content is set up, which is why this comes before inflation.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            View vView = iInflater.Inflate(Resource.Layout.SearchLocationList, vgContainer, true);

            if (_lObjects != null)
            {
                ListView lvSearchLocations = (ListView)vView.FindViewById(Resource.Id.lvSearchLocations);
                if (lvSearchLocations != null)
                {
                    // The adapter keeps this same list reference, which is what lets the click
                    // handler index _lObjects by row position.
                    lvSearchLocations.Adapter = new SearchLocationListAdapter(Android.App.Application.Context, _lObjects);
                    lvSearchLocations.ItemClick += lvSearchLocations_ItemClick;
                }
            }

            AnalyticsScreenName = "Search Location Dialog";

            return vView;
        }

        private void lvSearchLocations_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            SearchLocation sLocation = _lObjects[e.Position];

            // The event is raised before dismissal, so subscribers receive the selection while the
            // dialog is still showing.
            OnSearchLocationClick(this, new SearchLocationClickEventArgs { SearchLocation = sLocation });

            Dialog.Dismiss();
        }

        public override void
        OnResume()
        {
            // Sizes the dialog window to its content each time it resumes.
            Dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            base.OnResume();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region -- Events --

        /// <summary>
        /// Starts with an empty delegate, so raising the event with no subscribers does not throw.
        /// </summary>
        public event EventHandler<SearchLocationClickEventArgs> OnSearchLocationClick = delegate { };

        #endregion
    }

    public class SearchLocationClickEventArgs : EventArgs
    {
        /// <summary>
        /// The location the user tapped.
        /// </summary>
        public SearchLocation SearchLocation;
    }

    /// <summary>
    /// Binds each SearchLocation to a SearchLocationItem row. Count reports 0 and the indexer
    /// returns null when the list is null.
    /// </summary>
    public class SearchLocationListAdapter : BaseAdapter<SearchLocation>
    {
        #region -- Events --

        public interface OnReserveButtonClick
        {
            void OnReserveButtonClick(string sUrl);
        }

        #endregion

        #region -- Private Properties --

        private Context _cContext;
        private LayoutInflater _liInflater;
        private List<SearchLocation> _lList = new List<SearchLocation>();

        #endregion

        #region -- Contructors --

        /// <summary>
        /// Stores the caller's list reference itself, so later changes to that list show through
        /// the adapter.
        /// </summary>
        public SearchLocationListAdapter(Context cContext, List<SearchLocation> lCampgrounds)
        {
            _cContext = cContext;

            _lList = lCampgrounds;

            _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
        }

        #endregion

        #region -- Methods --

        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {
            View vView = vConvertView;
            // A null entry skips all binding, and the recycled view is returned as it was passed
            // in.
            SearchLocation sLocation = _lList[iPosition];

            if (sLocation != null)
            {
                if (vView == null)
                {
                    // Inflates a new row only when no recycled view is given. attachToRoot is
                    // false because the ListView adds the row itself.
                    vView = _liInflater.Inflate(Resource.Layout.SearchLocationItem, vgParent, false);
                }

                TextView tvSearchTerm = (TextView)vView.FindViewById(Resource.Id.tvSearchTerm);
                if (tvSearchTerm != null)
                {
                    tvSearchTerm.Text = sLocation.Location;
                }

                TextView tvCampsgroundCount = (TextView)vView.FindViewById(Resource.Id.tvCampsgroundCount);
                // Count text is set only for one or more campgrounds, for example 3 gives "3
                // Campgrounds Nearby". Convert.ToInt16 throws OverflowException above 32767.
                if (tvCampsgroundCount != null && sLocation.Campgrounds.Count > 0)
                {
                    tvCampsgroundCount.Text = string.Format("{0} Campgrounds Nearby", Convert.ToInt16(sLocation.Campgrounds.Count));

                }
            }

            return vView;
        }

        public override long GetItemId(int iPosition)
        {
            // A row's id is simply its position.
            return iPosition;
        }

        #endregion

        #region -- Properties --

        public override int Count
        {
            get
            {
                if (_lList != null)
                {
                    return _lList.Count;
                }

                return 0;
            }
        }

        public override SearchLocation this[int iPosition]
        {
            get
            {
                if (_lList != null)
                {
                    return _lList[iPosition];
                }

                return null;
            }
        }

        /// <summary>
        /// Swaps in a new list reference and raises no data-set-changed notification.
        /// </summary>
        public void UpdateItems(List<SearchLocation> lList)
        {
            _lList = lList;
        }

        #endregion
    }
}
