/*
 * Shows one campground's reviews in a list, loaded on a worker thread and filtered by four
 * category buttons. OnCreate restores the campground id from saved state, starts the first load
 * through InitializeData, then builds the adapter over _lList. OnCreateView inflates the layout,
 * keeps the progress bar and empty-message view, and wires the buttons, each of which calls
 * LoadReviews with its own category code. LoadReviews checks the connection, fetches the
 * campground and its reviews off the UI thread, then posts back to the UI thread to refresh the
 * adapter and switch the progress bar and empty message. The worker and the UI thread share
 * _lList, _cCampground and the view fields.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Android.Views;
using Android.Content;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using System.Threading;

namespace Renvedor.AndroidApp
{
    public class CampReviewsFragment : ListFragmentBase
    {
        /// <summary>
        /// Zero means no campground; LoadReviews then fetches nothing. It is set by the
        /// constructor, or restored in OnCreate when the framework recreates the fragment.
        /// </summary>
        private int _iCampgroundID;

		private Campground _cCampground;

        private List<Review> _lList;

        /// <summary>
        /// Passed as the page size together with page number 1, so each load asks for one page of
        /// at most 1000 reviews.
        /// </summary>
        private const int _iPAGE_SIZE = 1000;

        private OfferMerchantListFragment _fFragment = new OfferMerchantListFragment();
        private Bundle _bArguments = new Bundle();

        private Context _cContext;
        private View _vView;

        /// <summary>
        /// ListAdapter for the review entries
        /// </summary>
        private Mobile.AL.Reviews.ReviewListAdapter _oAdapter;

		/// <summary>
		/// ProgressBar that will display as reviews are loaded
		/// </summary>
		private ProgressBar _pbProgressBar;

		/// <summary>
		/// The view to display if no data is available
		/// </summary>
		private TextView _tvEmpty;

        /// <summary>
        /// Used when Android recreates the fragment; the id then comes from the saved-state bundle
        /// in OnCreate.
        /// </summary>
        public CampReviewsFragment() { }

        public CampReviewsFragment(int iCampgroundID)
        {
            _iCampgroundID = iCampgroundID;
        }

        /// <summary>
        /// An empty sCategory is the unfiltered load; the filter buttons pass "R", "T" or "K". The
        /// whole fetch runs on a new thread, and every view change is posted through
        /// Activity.RunOnUiThread, each time only if Activity is not null.
        /// </summary>
        private void LoadReviews(string sCategory = "")
		{
			try
			{
				// The outer try/catch only covers creating and starting this thread. Exceptions
				// thrown inside the delegate are handled by the inner try/catch.
				Thread tLoadReviews = new Thread(delegate()  { 
					IDeviceProfileFactory dfDevice = new DeviceProfileFactory();
					DeviceProfile dpDevice = dfDevice.Construct();
					if (dpDevice.HasConnection)
					{
						//Show the loading bar
						if(Activity != null)
						{
							Activity.RunOnUiThread(delegate { 
								// The first load starts from OnCreate, before OnCreateView has
								// assigned the view fields, so each view is null-checked before
								// use.
								if (_pbProgressBar != null)
								{
									_pbProgressBar.Visibility = ViewStates.Visible;
								}
							});
						}
	                    //If no campgroundID is passed, there's no sense building the list. Just stop here
	                    try
	                    {
	                        if (_iCampgroundID != 0)
	                        {
	                            IContentProfileFactory cfContent = new ContentProfileFactory();
	                            ContentProfile cpContent = cfContent.Construct();

	                            if (cpContent.IsDataAvailable)
	                            {
	                                // The reviews source is built from the content profile's
	                                // review-summaries XML location, while the campground lookup
	                                // uses the whole profile.
	                                ReviewsBLL rbBLL = new ReviewsBLL(cpContent.CampgroundReviewSummariesXmlLocation);
	                                CampgroundsBLL cbBLL = new CampgroundsBLL(cpContent);

	                                this._cCampground = cbBLL.GetCampground(_iCampgroundID);

	                                // Reviews are fetched only when the id resolves to a
	                                // campground. Otherwise nothing is posted and the progress bar
	                                // stays as it was.
	                                if (this._cCampground != null)
	                                {
	                                        int iPAGENO = 1;
	                                        // sCategory is passed as both the first and the last
	                                        // argument. A null result leaves the previous _lList
	                                        // and the adapter unchanged.
	                                        List<Review> lList = rbBLL.GetReviewDetails(sCategory, _iCampgroundID, iPAGENO, _iPAGE_SIZE, "", sCategory);

	                                        if (lList != null)
	                                        {
												_lList = lList;

												//Update the global object tracker for the analytics name.
												//This will be accessed by the calling activity to link fragment to campground
												AnalyticsScreenName = "Reviews: " + _cCampground.Alias;
												if(Activity != null)
												{
													Activity.RunOnUiThread(delegate { 
														// This callback is posted from the worker thread, so
														// it runs after OnCreate has returned and _oAdapter
														// has been assigned.
														_oAdapter.UpdateItems(lList);
														_oAdapter.NotifyDataSetChanged();
													});
													//Hide the 'error' and the loading bars
													Activity.RunOnUiThread(delegate { 
														if (_pbProgressBar != null)
														{
															_pbProgressBar.Visibility = ViewStates.Gone;
														}
														if (_tvEmpty != null)
														{
															// The empty message shows when the new list has no
															// entries. For example, a cabin filter that returns
															// 0 reviews shows it, and one that returns 3 reviews
															// hides it.
															if (_lList != null && _lList.Count > 0)
															{
																_tvEmpty.Visibility = ViewStates.Gone;
															}
															else
															{
																_tvEmpty.Visibility = ViewStates.Visible;
															}
														}
													});
												}
	                                        }
	                                }
	                            }
	                        }
	                    }
	                    catch (Exception)
	                    {
							if(Activity != null)
							{
								Activity.RunOnUiThread(delegate { 
								});
							}
	                    }
					}
					else //no connection available to show alert
					{
						// Without a connection no fetch happens; the empty view is reused to show
						// the no-connection message instead.
						if(Activity != null)
						{
							Activity.RunOnUiThread(delegate { 
								_tvEmpty.Visibility = ViewStates.Visible;
								_tvEmpty.Text = GetString(Resource.String.NO_CONNECTION_DETAIL_LOAD);
							});
						}
					}
				});
				tLoadReviews.Start();
			}
			catch (Exception) 
            {
				if(Activity != null)
				{
					Activity.RunOnUiThread(delegate { 
					});
				}
            }
        }
		private void InitializeData()
		{
			// _cCampground is only set by LoadReviews's worker, so it is null here unless a load
			// has already completed. The analytics name is otherwise set when the load finishes.
			if(_cCampground != null)
			{
				AnalyticsScreenName = "Reviews: " + _cCampground.Alias;
			}
			LoadReviews();
		}

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // Saved so that a fragment recreated through the parameterless constructor can recover
            // its campground in OnCreate.
            bOutState.PutInt("CampgroundID", _iCampgroundID);
            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            if (bSavedInstanceState != null)
            {
                // The restored id is used only when none was set through the constructor, so a
                // constructor-supplied id wins.
                if (_iCampgroundID == 0)
                {
                    _iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
                }
            }

			// The load starts before the adapter exists. The results reach the adapter only
			// through the posted UI callback, which runs after the assignment below.
			InitializeData();

            _oAdapter = new Mobile.AL.Reviews.ReviewListAdapter(this.Activity, _lList);

            ListAdapter = _oAdapter;
        }
        public override void OnResume()
        {
            base.OnResume();
            // The title is set on every resume, so it is restored after returning from another
            // screen.
            Activity.SetTitle(Resource.String.CAMPGROUND_REVIEWS_FRAGMENT);
        }
        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            _vView = iInflater.Inflate(Resource.Layout.Fragment_CampReviews, vgContainer, false);
            // This can overwrite the "Reviews: " + alias name if the first load finished before
            // the view was created.
            AnalyticsScreenName = "Reviews";
			
			_pbProgressBar = (ProgressBar)_vView.FindViewById(Resource.Id.pbReviewLoading);
			//Alert the user there are no reviews, show by default
			_tvEmpty = _vView.FindViewById<TextView>(Resource.Id.tvReviewNoReviews);
			
            View vDetailsFrame = Activity.FindViewById(Resource.Id.fraDetailFragmentFrame);
            // Dual-pane mode applies only when the host activity has a detail frame and that frame
            // is visible.
            IsDualPane = vDetailsFrame != null && vDetailsFrame.Visibility == ViewStates.Visible;

            Button btnFilterAll = _vView.FindViewById<Button>(Resource.Id.btnFilterAll);
            Button btnFilterRV = _vView.FindViewById<Button>(Resource.Id.btnFilterRV);
            Button btnFilterTent = _vView.FindViewById<Button>(Resource.Id.btnFilterTent);
            Button btnFilterCabin = _vView.FindViewById<Button>(Resource.Id.btnFilterCabin);

            if (btnFilterAll != null)
            {
                // "All" starts out highlighted because the initial load from OnCreate uses no
                // category.
                btnFilterAll.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FFDD00"));
                btnFilterAll.SetTextColor(Android.Graphics.Color.Black);
                // Each filter handler gives its own button the yellow background and black text
                // and resets the other three to the selector background and white text, then
                // reloads with its category. Every handler touches all four buttons.
                btnFilterAll.Click += delegate
                {
                    btnFilterAll.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_yellow); //checked
                    btnFilterRV.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterTent.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterCabin.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);

                    btnFilterAll.SetTextColor(Android.Graphics.Color.Black);
                    btnFilterRV.SetTextColor(Android.Graphics.Color.White);
                    btnFilterTent.SetTextColor(Android.Graphics.Color.White);
                    btnFilterCabin.SetTextColor(Android.Graphics.Color.White);

                    LoadReviews();
                };
            }
            if (btnFilterRV != null)
            {
                btnFilterRV.Click += delegate
                {
                    btnFilterAll.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterRV.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_yellow);
                    btnFilterTent.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterCabin.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);

                    btnFilterAll.SetTextColor(Android.Graphics.Color.White);
                    btnFilterRV.SetTextColor(Android.Graphics.Color.Black);
                    btnFilterTent.SetTextColor(Android.Graphics.Color.White);
                    btnFilterCabin.SetTextColor(Android.Graphics.Color.White);

                    LoadReviews("R");
                };
            }
            if (btnFilterTent != null)
            {
                btnFilterTent.Click += delegate
                {
                    btnFilterAll.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterRV.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterTent.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_yellow);
                    btnFilterCabin.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterAll.SetTextColor(Android.Graphics.Color.White);
                    btnFilterRV.SetTextColor(Android.Graphics.Color.White);
                    btnFilterTent.SetTextColor(Android.Graphics.Color.Black);
                    btnFilterCabin.SetTextColor(Android.Graphics.Color.White);

                    LoadReviews("T");
                };
            }
            if (btnFilterCabin != null)
            {
                btnFilterCabin.Click += delegate
                {
                    btnFilterAll.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterRV.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterTent.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_selector);
                    btnFilterCabin.SetBackgroundResource(Resource.Drawable.filters_button_background_choose_yellow);
                    btnFilterAll.SetTextColor(Android.Graphics.Color.White);
                    btnFilterRV.SetTextColor(Android.Graphics.Color.White);
                    btnFilterTent.SetTextColor(Android.Graphics.Color.White);
                    btnFilterCabin.SetTextColor(Android.Graphics.Color.Black);

                    LoadReviews("K");
                };
            }

			// The progress bar and empty view kept above are the ones LoadReviews's UI callbacks
			// update.
			return _vView;
        }

    }
}
