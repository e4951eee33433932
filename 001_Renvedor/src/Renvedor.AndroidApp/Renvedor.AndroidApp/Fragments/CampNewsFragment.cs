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
    public class CampNewsFragment : ListFragmentBase
    {
        /// <summary>
        /// The campground ID of the news to display
        /// </summary>
        private int _iCampgroundID;
        /// <summary>
        /// Generated campground object
        /// </summary>
        private Campground _cCampground;
        /// <summary>
        /// Generated campground news
        /// </summary>
        private List<News> _lList;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CampNewsFragment() { }

        /// <summary>
        /// Parameterized constructor
        /// </summary>

        public CampNewsFragment(int iCampgroundID)
        {
            _iCampgroundID = iCampgroundID;
        }
        /// <summary>
        /// Loads the campground and its news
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
                        //Update the news display if the campground has news (based on count)
                        if (_cCampground.NewsCount > 0)
                        {
                            _lList = cbBLL.GetCampgroundNews(_iCampgroundID);
                        }
                        //Update the global object tracker for the analytics name.
                        //This will be accessed by the calling activity to link fragment to campground
                        AnalyticsScreenName = "News: " + _cCampground.Alias;
                    }
                }
            }
        }
        /// <summary>
        /// Handler for saving dynamic events (other than destruction) on screen
        /// </summary>
        /// <param name="bOutState"></param>
        public override void OnSaveInstanceState(Bundle bOutState)
        {
            bOutState.PutInt("CampgroundID", _iCampgroundID);
            base.OnSaveInstanceState(bOutState);
        }
        /// <summary>
        /// Sets up the intial dataset and binds it to the list.
        /// </summary>
        /// <param name="bSavedInstanceState">The saved data state of the screen</param>
        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            if (bSavedInstanceState != null)
            {
                if (_iCampgroundID == 0)
                {
                    _iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
                }
            }
            InitializeData();
            ListAdapter = new CampNewsListAdapter(this.Activity, _lList);
        }
        /// <summary>
        /// Changes the action bar title to the fragment title
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Activity.SetTitle(Resource.String.CAMPGROUND_NEWS_FRAGMENT);
        }
        /// <summary>
        /// Loads a display container for the fragment
        /// </summary>
        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vNews = iInflater.Inflate(Resource.Layout.Fragment_CampNews, vgContainer, false);
            View vDetailsFrame = Activity.FindViewById(Resource.Id.fraDetailFragmentFrame);
            IsDualPane = vDetailsFrame != null && vDetailsFrame.Visibility == ViewStates.Visible;
            LinearLayout lnrInternalProgress = vNews.FindViewById<LinearLayout>(Resource.Id.lnrInternalProgress);
            if (lnrInternalProgress != null

                && IsDualPane)
            {
                lnrInternalProgress.Visibility = ViewStates.Gone;
            }
            return vNews;
        }
        public override void OnListItemClick(ListView lvListView, View vView, int iPosition, long lID)
        {
            //Create an object for the selected item and show it in a dialog
            News nSelectedItem = _lList[iPosition];
            FragmentTransaction ftFragmentTransaction = FragmentManager.BeginTransaction();
            CampItemDialog cidItemDetailFragment = new CampItemDialog(new CampItem(_cCampground.Alias, _iCampgroundID.ToString("D5"), nSelectedItem));
            cidItemDetailFragment.Show(ftFragmentTransaction, "NewsItemDialog");
        }
    }
}
