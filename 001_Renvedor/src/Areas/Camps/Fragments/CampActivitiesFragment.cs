/*
 * Shows a campground's activities as a list, which can be narrowed to campground or local
 * categories, and opens a dialog for a tapped item. The campground ID and list type come from the
 * constructor or from saved instance state, and the type can also come from fragment arguments.
 * OnCreate restores these values first, then InitializeData loads the campground and its
 * activities through CampgroundsBLL, and then the adapter is built over the resulting list.
 * OnSaveInstanceState writes both values back under the same keys that OnCreate reads, so they
 * survive when the fragment is recreated through the parameterless constructor.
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
    public class CampActivitiesFragment : ListFragmentBase
	{
		#region Enumerations

		/// <summary>
		/// Selects which activity categories the list keeps. Campground and Local filter by
		/// Activity category, while All keeps every activity returned.
		/// </summary>
		public enum ListTypes
		{
			Campground
			,Local
			,All
		}

		#endregion
	

		#region Private Members

		private int _iCampgroundID = 0;
		private Campground _cCampground = null;

		private List<Activity> _lList = null;
		/// <summary>
		/// Nullable so OnCreate can tell whether the constructor already set a type. Restored
		/// values fill it only when it has no value.
		/// </summary>
		private ListTypes? _ltListType = null;

		#endregion


		#region Constructor

		public CampActivitiesFragment() { }

		public CampActivitiesFragment(int iCampgroundID, ListTypes ltListType)
		{
			this._iCampgroundID = iCampgroundID;
			this._ltListType = ltListType;
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Leaves _lList null when the ID is zero, when no data is available, or when the
		/// campground is missing or has no activities. In those cases the adapter receives null.
		/// </summary>
		private void InitializeData()
		{
			if (this._iCampgroundID != 0)
			{
				var cpContentProfile = new ContentProfileFactory().Construct();

				if (cpContentProfile.IsDataAvailable)
				{
					var cbCampgrounds = new CampgroundsBLL(cpContentProfile);
					this._cCampground = cbCampgrounds.GetCampground(this._iCampgroundID);

					if (this._cCampground != null && this._cCampground.ActivityCount > 0)
					{
						this._lList = cbCampgrounds.GetCampgroundActivities(this._iCampgroundID);
						
						// With ListTypes.All, or with no type at all, neither filter matches and
						// the full activity list is kept.
						if(this._lList != null && this._ltListType == ListTypes.Campground)
							this._lList = this._lList.FindAll(a => a.Category == Mobile.Models.Activity.CategoryTypes.Campground);

						if(this._lList != null && this._ltListType == ListTypes.Local)
							this._lList = this._lList.FindAll(a => a.Category == Mobile.Models.Activity.CategoryTypes.Local);
					}
				}
			}			
		}

		#endregion


		#region Events

		public override void OnSaveInstanceState(Bundle bOutState)
		{
			bOutState.PutString("ListType", this._ltListType.Value.ToString());
			bOutState.PutInt("CampgroundID", this._iCampgroundID);

			base.OnSaveInstanceState(bOutState);
		}
		#endregion


		#region Activity Life-Cycle Events

		public override void OnResume()
		{
			base.OnResume();

			if (this._ltListType.HasValue && this._ltListType.Value == ListTypes.Local)
				this.Activity.SetTitle(Resource.String.screen_camps_list_activities_local);
			else
				this.Activity.SetTitle(Resource.String.screen_camps_list_activities_campground);
		}
	
		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);

			#region Retrieve State Data
			
			if (bSavedInstanceState != null)
			{
				// Constructor values take precedence over saved state: the type is read from the
				// bundle only when none was set. A missing or unparseable string falls back to
				// Campground.
				if (!this._ltListType.HasValue)
				{
					ListTypes ltListType = ListTypes.Campground;
					if(Enum.TryParse(bSavedInstanceState.GetString("ListType"), true, out ltListType))
						this._ltListType = ltListType;
					else
						this._ltListType = ListTypes.Campground;
				}
				
				
				// Zero marks an unset ID, so the saved ID is used only when the constructor gave
				// none.
				if (this._iCampgroundID == 0)
				{
					this._iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
				}
			}
			else
			{

				var ltListType = ListTypes.Campground;
				// On first creation without arguments, _ltListType keeps whatever the constructor
				// set, which may be null.
				if (this.Arguments != null)
				{
					// The argument string is parsed case-sensitively here, unlike the
					// case-insensitive parse of saved state.
					if (this.Arguments.GetString("ListType") != null && Enum.TryParse(this.Arguments.GetString("ListType")	, out ltListType))
					{
						this._ltListType = ltListType;
					}
					else
					{
						this._ltListType = ListTypes.Campground;
					}
				}
			}

			#endregion

			// Data must load before the adapter is created, because the adapter is given the list
			// reference held at that moment.
			this.InitializeData();
			this.ListAdapter = new CampActivityListAdapter(this.Activity, this._lList);
		}

		#endregion


		#region Fragment Life-Cycle Events

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			View vView = iInflater.Inflate(Resource.Layout.fragment_camp_hotdeal_list, vgContainer, false);

			View vDetailsView = this.Activity.FindViewById(Resource.Id.details);
			// Dual-pane mode is detected by a visible details view in the host activity. In that
			// mode the promotion bar is hidden.
			IsDualPane = vDetailsView != null && vDetailsView.Visibility == ViewStates.Visible;

			var llPromoBar = vView.FindViewById<LinearLayout>(Resource.Id.linearlayout_promotionbar);
			if (llPromoBar != null && IsDualPane)
			{
				llPromoBar.Visibility = ViewStates.Gone;
			}

			// Builds the analytics screen name. For example, list type Local and alias "pines"
			// give "Local Activities: pines"; without a type the name starts at "Activities:".
			if (this._cCampground != null)
				this.AnalyticsScreenName = 
					(this._ltListType.HasValue ? this._ltListType.Value.ToString() + " " : "") + 
					"Activities: " + 
					this._cCampground.Alias;


			return vView;
		}
		#endregion


		#region ListFragmentBase Overrides

		public override void OnListItemClick(ListView lvListView, View vView, int iPosition, long lID)
		{
			// The position indexes _lList directly, so it must be the same list the adapter shows.
			Activity aActivity = this._lList[iPosition];

			Android.Support.V4.App.FragmentTransaction ft = this.FragmentManager.BeginTransaction();
			// The ID is formatted as at least five digits with leading zeros, so 42 becomes
			// "00042".
			CampItemDialog cidItemDialog = new CampItemDialog(new CampItem(this._cCampground.Alias, this._iCampgroundID.ToString("D5"), aActivity));
			cidItemDialog.Show(ft, "ActivityItemDialog");
		}
		#endregion

	}
}
