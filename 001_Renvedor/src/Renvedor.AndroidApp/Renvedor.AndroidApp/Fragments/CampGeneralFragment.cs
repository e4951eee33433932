/*
 * Lists one campground's general information items and opens a dialog for a tapped item. The
 * campground ID comes from the constructor or, after re-creation, from the saved bundle under
 * "CampgroundID". OnCreate restores the ID, loads the campground and its items through the content
 * profile and CampgroundsBLL, and binds them to CampGeneralListAdapter. OnCreateView only works
 * out the dual-pane state and the progress panel, and OnResume sets the activity title.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.AndroidApp
{
    public class CampGeneralFragment : ListFragmentBase
    {
        /// <summary>
        /// 0 means no campground: InitializeData then loads nothing and the adapter receives a null
        /// list.
        /// </summary>
        private int _iCampgroundID;
        private Campground _cCampground;
        private List<GeneralInformationItem> _lList;

        public CampGeneralFragment() { }

        public CampGeneralFragment(int iCampgroundID)
        {
            _iCampgroundID = iCampgroundID;
        }

        /// <summary>
        /// Nothing is loaded unless the ID is nonzero and the content profile reports data. The
        /// item list is fetched only when GeneralInfoCount is above zero, so otherwise it stays
        /// null.
        /// </summary>
        private void InitializeData()
        {
            if (_iCampgroundID != 0)
            {
                IContentProfileFactory cfContent = new ContentProfileFactory();
                ContentProfile cpContent = cfContent.Construct();
                if (cpContent.IsDataAvailable)
                {
                    CampgroundsBLL cbBLL = new CampgroundsBLL(cpContent);

                    _cCampground = cbBLL.GetCampground(_iCampgroundID);

                    if (_cCampground != null)
                    {
                        if (_cCampground.GeneralInfoCount > 0)
                        {
                            _lList = cbBLL.GetCampgroundGeneralInformationItems(_iCampgroundID);
                        }
                        AnalyticsScreenName = "General Info: " + _cCampground.Alias;
                    }
                }
            }
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            bOutState.PutInt("CampgroundID", _iCampgroundID);
            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            if (bSavedInstanceState != null)
            {
                // Android re-creates fragments through the parameterless constructor, which leaves
                // the ID at 0, so the bundle value is used then; an ID already set by the other
                // constructor is kept.
                if (_iCampgroundID == 0)
                {
                    _iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
                }
            }
            InitializeData();
            // The adapter is created after InitializeData so it receives the loaded list, or null
            // when nothing was loaded.
            ListAdapter = new CampGeneralListAdapter(this.Activity, _lList);
        }
        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vGeneral = iInflater.Inflate(Resource.Layout.Fragment_CampGeneral, vgContainer, false);
            View vDetailsFrame = Activity.FindViewById(Resource.Id.fraDetailFragmentFrame);
            // Dual pane means the activity layout has a visible detail frame beside this list; in
            // that case the fragment's own progress panel is hidden.
            IsDualPane = vDetailsFrame != null && vDetailsFrame.Visibility == ViewStates.Visible;
            var lnrInternalProgress = vGeneral.FindViewById<LinearLayout>(Resource.Id.lnrInternalProgress);
            if (lnrInternalProgress != null && IsDualPane)
            {

                        lnrInternalProgress.Visibility = ViewStates.Gone;
                    
            }

            var tvEmpty = vGeneral.FindViewById<TextView>(Resource.Id.tvInternalEmpty);

            return vGeneral;
        }
        /// <summary>
        /// Shows the selected general information item in a dialog.
        /// </summary>
        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            GeneralInformationItem selectedItem = _lList[position];
            FragmentTransaction ftFragmentTransaction = FragmentManager.BeginTransaction();
            // The ID is padded to five digits for the item, e.g. 42 becomes "00042". The position
            // indexes the same _lList the adapter was built from.
            CampItemDialog cidItemDetailFragment = new CampItemDialog(new CampItem(_cCampground.Alias, _iCampgroundID.ToString("D5"), selectedItem));
            cidItemDetailFragment.Show(ftFragmentTransaction, "GeneralItemDialog");
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetTitle(Resource.String.CAMPGROUND_GENERALINFO_FRAGMENT);
        }
        public override void OnPause()
        {
            base.OnPause();
        }
    }
}
