/*
 * Shows each Photo in a list as a single square thumbnail in a cell_photo_image cell, reusing
 * recycled cells when the adapter view offers them. The image URL is built from the photo's Url
 * with a fixed 100 by 100 crop. It is loaded through UrlImageViewHelper, which shows a placeholder
 * until the download finishes. The list given to the constructor is held by reference and backs
 * Count, the indexer and GetView.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Renvedor.Mobile.Models;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Net;
using ModernHttpClient;
using System.Net.Http;
using Java.Net;
using Renvedor.Mobile.AL.Factories;
using UrlImageViewHelper;

namespace Renvedor.Mobile.AL.Campground
{
	public class CampAlbumImageAdapter : BaseAdapter<Photo>
	{
		Context _cContext;
		LayoutInflater _liInflater;
		List<Photo> _lPhotos = new List<Photo>();

		#region Constructor(s)
		public CampAlbumImageAdapter(Context cContext, List<Photo> lPhotos)
		{
			this._cContext = cContext;
			this._lPhotos = lPhotos;

            this._liInflater = (LayoutInflater)cContext.GetSystemService (Context.LayoutInflaterService);
		}
		#endregion
		
		#region Public Overridden Method(s)
		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			View vwCell = vConvertView;

			var photo = this._lPhotos [iPosition];
			// A null entry skips all binding and returns whatever view was passed in.
			if (photo != null) {
				if (vConvertView == null) {
					vwCell = this._liInflater.Inflate (Resource.Layout.cell_photo_image, vgParent, false);
				}

                // Image
                ImageView ivImage = (ImageView)vwCell.FindViewById (Resource.Id.ivCampPhoto);
                if (ivImage != null) {
                    // Determine device size
                    DeviceProfileFactory df = new DeviceProfileFactory();
                    DeviceProfile dProfile = df.Construct();
                    int iImageWidth = (dProfile.ScreenWidth < dProfile.ScreenHeight ? dProfile.ScreenHeight : dProfile.ScreenWidth);

                    // CenterCrop fills the image view and trims the overflow, in line with the
                    // square crop requested in the URL below.
                    ivImage.SetScaleType(ImageView.ScaleType.CenterCrop);

                    String sImageUrl = "https://campground.example/" + photo.Url + "?width=" + 100 + "&height=" + 100 + "&mode=crop&quality=60";
                    Bitmap bImage = ivImage.SetUrlDrawable(sImageUrl, Resource.Drawable.icon_placeholder, 86400000L);
				}
			}

			return vwCell;
		}

		public override long GetItemId (int iPosition)
		{
			// The position is used as the item ID.
			return iPosition;
		}
		
		public override int Count
		{
			get { return this._lPhotos.Count; }
		}
		
		public override Photo this[int position]
		{
			get { return this._lPhotos[position]; }
		}
		#endregion
	}
}
