/*
 * Lists a campground's photo albums and opens the tapped album in a CampAlbumFragment. The
 * campground ID comes from the constructor or, after recreation, from saved instance state.
 * OnCreate restores it, InitializeData loads the campground and its albums through CampgroundsBLL,
 * and the list adapter is built over the loaded albums. The album fragment replaces the details
 * pane in dual-pane layouts and the primary frame otherwise, and is added to the back stack.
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
	public class CampAlbumsFragment : ListFragmentBase
	{
		#region Private Members

		private int _iCampgroundID = 0;
		private Campground _cCampground = null;

		/// <summary>
		/// Starts as an empty list so the adapter always has a list, even when no data loads. A
		/// successful load replaces it with the result of GetCampgroundPhotoAlbums.
		/// </summary>
		private List<PhotoAlbum> _lAlbums = new List<PhotoAlbum>();

		#endregion


		#region Constructor

		public CampAlbumsFragment() { }

		public CampAlbumsFragment(int iCampgroundID)
		{
			this._iCampgroundID = iCampgroundID;
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// The albums are fetched only when the ID is non-zero, data is available and the
		/// campground exists. Otherwise the empty starting list remains.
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

					if (this._cCampground != null)
					{
						this._lAlbums = cbCampgrounds.GetCampgroundPhotoAlbums(this._iCampgroundID);
						this.AnalyticsScreenName = "Photos: " + this._cCampground.Alias;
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
				// A non-zero ID from the constructor takes precedence over the saved one.
				if (this._iCampgroundID == 0)
				{
					this._iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
				}
			}
			#endregion

			this.InitializeData();
			this.ListAdapter = new CampAlbumAdapter(this.Activity, this._lAlbums);
		}

		public override void OnResume()
		{
			base.OnResume();
			this.Activity.SetTitle(Resource.String.screen_camps_list);
        }

		#endregion

		#region Fragment Life-Cycle Events

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			View vView = iInflater.Inflate(Resource.Layout.fragment_camp_list, vgContainer, false);

			View vDetailsView = this.Activity.FindViewById(Resource.Id.details);
			// Dual-pane mode is read here and used later by OnListItemClick to choose the target
			// container.
			IsDualPane = vDetailsView != null && vDetailsView.Visibility == ViewStates.Visible;

			LinearLayout llPromoBar = vView.FindViewById<LinearLayout>(Resource.Id.linearlayout_promotionbar);
			if (llPromoBar != null && IsDualPane)
			{
				llPromoBar.Visibility = ViewStates.Gone;
			}

			return vView;
		}
		#endregion


        #region BaseList Overrides

        public override void OnListItemClick(ListView lvList, View vView, int iPosition, long lID)
		{
			// The position indexes _lAlbums, which is the same list handed to the adapter.
			PhotoAlbum paAlbum = this._lAlbums[iPosition];

			CampAlbumFragment cpfAlbum = new CampAlbumFragment(this._iCampgroundID, paAlbum.PhotoAlbumID);

			if (this.IsDualPane)
			{
				// AddToBackStack(null) lets the back button return from the album to this list.
				this.FragmentManager.BeginTransaction().Replace
					(Resource.Id.details, cpfAlbum).AddToBackStack(null).Commit();
			}
			else
			{
				this.FragmentManager.BeginTransaction().Replace
					(Resource.Id.PrimaryFrame, cpfAlbum).AddToBackStack(null).Commit();
			}
		}
        #endregion
    }
}
