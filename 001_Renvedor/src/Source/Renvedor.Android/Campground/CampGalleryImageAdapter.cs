/*
 * Adapts a list of CoverPhoto to gallery cells, each an image view filled from the photo's address
 * through the UrlImageViewHelper extension, with a placeholder shown first.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Models;
using UrlImageViewHelper;

namespace Renvedor.Mobile.AL.Campground
{
	/// <summary>
	/// Cover photos of a campground for the details gallery
	/// </summary>
	public class CampGalleryImageAdapter : BaseAdapter<CoverPhoto>
	{
		LayoutInflater _liInflater;
		List<CoverPhoto> _lCoverPhotos;

		#region Constructor(s)
		public CampGalleryImageAdapter(Context cContext, List<CoverPhoto> lCoverPhotos)
		{
			// Keeps the caller's list reference; Count and the indexer read it directly.
			this._lCoverPhotos = lCoverPhotos;

			this._liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
		}
		#endregion

		#region Public Overridden Method(s)
		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
		{
			// Recycled cells are reused, and only their image is reassigned.
			View vwCell = vConvertView ?? this._liInflater.Inflate(Resource.Layout.cell_photo_image, vgParent, false);

			ImageView ivImage = (ImageView)vwCell.FindViewById(Resource.Id.ivCampPhoto);
			if (ivImage != null)
			{
				ivImage.SetScaleType(ImageView.ScaleType.CenterCrop);
				// The query asks for a 400 by 300 crop at quality 60; the last argument, 86400000
				// ms, is one day.
				ivImage.SetUrlDrawable("https://renvedor.com/" + this._lCoverPhotos[iPosition].ImageUrl + "?width=400&height=300&mode=crop&quality=60", Resource.Drawable.icon_placeholder, 86400000L);
			}

			return vwCell;
		}

		public override long GetItemId(int iPosition)
		{
			// Positions double as ids.
			return iPosition;
		}

		public override int Count
		{
			get { return this._lCoverPhotos.Count; }
		}

		public override CoverPhoto this[int iPosition]
		{
			get { return this._lCoverPhotos[iPosition]; }
		}
		#endregion
	}
}
