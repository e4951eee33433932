/*
 * Shows the photos of one campground album as an image grid and opens a full-screen image dialog
 * at the tapped position. The campground and album IDs come from the constructor or from saved
 * instance state. OnCreate restores them, then InitializeData loads the campground, the album's
 * photos and the album name, which OnCreateView later uses for the grid adapter and the title.
 * Tapping an image serializes the whole photo list into the dialog's arguments, together with the
 * position and the campground alias.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;


namespace Renvedor.AndroidApp
{
	public class CampAlbumFragment : FragmentBase
	{
		#region Private Members

		private int _iCampgroundID = 0;
		private string _sAlbumID = null;
		private string _sAlbumName = null;

		private Campground _cCampground = null;

		private List<Photo> _lPhotos = null;

		#endregion


		#region Constructor

		public CampAlbumFragment() { }

		public CampAlbumFragment(int iCampgroundID, string sAlbumID)
		{
			this._iCampgroundID = iCampgroundID;
			this._sAlbumID = sAlbumID;
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Photos and name are loaded only when the campground exists and reports at least one
		/// photo album. Otherwise _lPhotos and _sAlbumName stay null and the analytics name is not
		/// set.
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
					
					if (this._cCampground != null && this._cCampground.PhotoAlbumCount > 0)
					{
						_lPhotos = cbCampgrounds.GetCampgroundPhotosByPhotoAlbum(this._iCampgroundID, this._sAlbumID);

						// The album name is found by matching the album ID among all of the
						// campground's albums. If none matches, a fixed fallback name is used.
						PhotoAlbum paAlbum = cbCampgrounds.GetCampgroundPhotoAlbums(this._iCampgroundID)
							.Find(a => a.PhotoAlbumID == _sAlbumID);

						if (paAlbum != null)
						{
							this._sAlbumName = paAlbum.Name;
                        }
                        else
						{
							this._sAlbumName = "Our RENVEDOR";
						}

						this.AnalyticsScreenName = "Photos: " + this._cCampground.Alias + ": " + _sAlbumName;
					}
				}
			}
		}

		#endregion


		#region Events

		public override void OnSaveInstanceState(Bundle bOutState)
		{
			bOutState.PutInt("CampgroundID", this._iCampgroundID);
			bOutState.PutString("AlbumID", this._sAlbumID);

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
				// If either value is unset, both are replaced from the bundle. This means a
				// constructor-given campground ID is overwritten when only the album ID was
				// missing.
				if (this._iCampgroundID == 0 || string.IsNullOrEmpty(this._sAlbumID))
				{
					this._iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
					this._sAlbumID = bSavedInstanceState.GetString("AlbumID");
				}
			}
			#endregion

			// InitializeData runs in OnCreate, before OnCreateView, so the adapter and title read
			// the loaded values.
			this.InitializeData();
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
			View vView = iInflater.Inflate(Resource.Layout.fragment_camp_pictures, vgContainer, false);

			var gvPictures = vView.FindViewById<GridView>(Resource.Id.gridview_pictures);
			if (gvPictures != null)
			{
				gvPictures.Adapter = new CampAlbumImageAdapter(this.Activity, this._lPhotos);
				gvPictures.ItemClick += (sender, args) =>
				{
					Android.Support.V4.App.FragmentTransaction ft = this.FragmentManager.BeginTransaction();
					CampImagesDialog imagesDialog = new CampImagesDialog();

					var bundle = new Bundle();
					// The photo list reaches the dialog as a serialized string under "Images". If
					// serialization yields null or an empty string, that key is omitted and only
					// the position and alias are passed.
					var photosString = SerializationHelper.SerializeObject(this._lPhotos);

					if (!string.IsNullOrEmpty(photosString))
						bundle.PutString("Images", photosString);

					// args.Position is the grid index, which lets the dialog start at the tapped
					// photo within the same list order.
					bundle.PutInt("Position", args.Position);
					bundle.PutString("Alias", this._cCampground.Alias);

					imagesDialog.Arguments = bundle;

					imagesDialog.Show(ft, "ImageDialog");
				};
			}

			var tvTitle = (TextView)vView.FindViewById(Resource.Id.textview_title);
			if (tvTitle != null)
			{
				tvTitle.Text = this._sAlbumName;
			}

			View vDetailsView = this.Activity.FindViewById(Resource.Id.details);
			// Dual pane is detected by a visible details view, and in that layout the promotion
			// bar is hidden.
			IsDualPane = vDetailsView != null && vDetailsView.Visibility == ViewStates.Visible;

			LinearLayout llPromoBar = vView.FindViewById<LinearLayout>(Resource.Id.linearlayout_promotionbar);
			if (llPromoBar != null && IsDualPane)
			{
				llPromoBar.Visibility = ViewStates.Gone;
			}

			return vView;
		}
        #endregion
    }
}
