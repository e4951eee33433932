/*
 * Lists a campground's currently displayable hot deals and shows a tapped deal in a dialog whose
 * reserve button loads a reservation fragment. The campground ID comes from the constructor or
 * from saved instance state. OnCreate restores it, InitializeData loads the campground and filters
 * its hot deals through HotDealsBLL.DisplayHotDeal, and the adapter is built over the result.
 * OnListItemClick builds a reservation URL from the campground alias and fixed tracking parameters
 * and passes it to the dialog, whose OnReserveButtonClicked event leads to LoadFragment.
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
	public class CampHotDealsFragment : ListFragmentBase
    {
		#region Private Members

        private int _iCampgroundID = 0;
		private Campground _cCampground = null;

        private List<HotDeal> _lList = null;

		#endregion


		#region Constructor

        public CampHotDealsFragment() { }

		public CampHotDealsFragment(int iCampgroundID)
		{
			this._iCampgroundID = iCampgroundID;
		}

        #endregion


        #region Private Methods

		private void InitializeData()
		{
			if (this._iCampgroundID != 0)
			{
				var cpContentProfile = new ContentProfileFactory().Construct();

				if (cpContentProfile.IsDataAvailable)
				{
					var cbCampgrounds = new CampgroundsBLL(cpContentProfile);
					this._cCampground = cbCampgrounds.GetCampground(this._iCampgroundID);

					if (this._cCampground != null)
					{
						// Deals are fetched only when the campground reports active web deals.
						// Otherwise _lList stays null, although the analytics name is still set.
						if (this._cCampground.HotDealActiveWebCount > 0)
						{
							this._lList = cbCampgrounds.GetCampgroundHotDeals(this._iCampgroundID);
							// Each deal is kept only if DisplayHotDeal accepts its public flag,
							// its display start and end dates, and its valid end date.
							this._lList = this._lList.FindAll(f => HotDealsBLL.DisplayHotDeal(f.Public, f.DisplayStartDate, f.DisplayEndDate, f.ValidEndDate));
						}

						this.AnalyticsScreenName = "Hot Deals: " + this._cCampground.Alias;
					}
				}
			}
        }

		#endregion


		#region Events

		public override void OnSaveInstanceState(Bundle bOutState)
		{
			bOutState.PutInt("CampgroundID", this._iCampgroundID);

			base.OnSaveInstanceState(bOutState);
		}
		#endregion


		#region Activity Life-Cycle Events

		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);

			#region Retrieve State Data

			if (bSavedInstanceState != null)
			{
				// A non-zero constructor ID is kept; zero means unset, so the saved value is used.
				if (this._iCampgroundID == 0)
				{
					this._iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
				}
			}
			#endregion

            this.InitializeData();
			this.ListAdapter = new CampHotDealListAdapter(this.Activity, this._lList);
		}

		public override void OnResume()
		{
			base.OnResume();
			this.Activity.SetTitle(Resource.String.screen_camps_list_hotdeals);
		}
		#endregion


		#region Fragment Life-Cycle Events

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
            View vView = iInflater.Inflate(Resource.Layout.fragment_camp_hotdeal_list, vgContainer, false);

			View vDetailsView = this.Activity.FindViewById(Resource.Id.details);
			IsDualPane = vDetailsView != null && vDetailsView.Visibility == ViewStates.Visible;

			var llPromoBar = vView.FindViewById<LinearLayout>(Resource.Id.linearlayout_promotionbar);
			if (llPromoBar != null && IsDualPane)
			{
				llPromoBar.Visibility = ViewStates.Gone;
			}

			return vView;
		}
        #endregion


        #region ListFragmentBase Overrides

        public override void OnListItemClick(ListView l, View v, int position, long id)
		{
			var hdItem = this._lList[position];
			// The alias fills the path segment and the remaining placeholders take fixed tracking
			// values, with the last one left empty.
			var sReserveUrl = string.Format("https://m.campgrounds.example/campgrounds/{0}/reserve/?utm_campaign={1}&utm_source={2}&utm_medium={3}&utm_content={4}&utm_term={5}",
				this._cCampground.Alias,
				"renvedor%20app%20referrals",
				"mobileapp",
				"android",
				"campground_hotdeal",
				""
				);

			Android.Support.V4.App.FragmentTransaction ft = this.FragmentManager.BeginTransaction();
			// The ID is zero-padded to five digits, so 7 becomes "00007", the same format used for
			// activity items.
			CampItemDialog cidItemDialog = new CampItemDialog(new CampItem(this._cCampground.Alias, this._iCampgroundID.ToString("D5"),hdItem, sReserveUrl));
			// Subscribing routes the dialog's reserve click to
			// cidItemDialog_OnReserveButtonClicked.
			cidItemDialog.OnReserveButtonClicked += cidItemDialog_OnReserveButtonClicked;
			cidItemDialog.Show(ft, "HotDealItemDialog");
		}

		void cidItemDialog_OnReserveButtonClicked(object sender, ReserveButtonEventArgs e)
		{
			// Opens a CampReserveFragment for the URL carried by the event arguments.
			LoadFragment(new CampReserveFragment(e.ReserveUrl));
		}
		#endregion


	}
}
