/*
 * Binds a list of PhotoAlbum objects to cells of an Android adapter view. GetView inflates or
 * reuses a cell_photo layout, then fills it with a thumbnail, the album name and a photo count.
 * The thumbnail is loaded by URL through the UrlImageViewHelper extension, with a placeholder
 * drawable shown until it arrives. Count, the indexer and GetView all read the list passed to the
 * constructor, which the adapter keeps by reference rather than copying.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Renvedor.Mobile.Models;
using Android.OS;
using Renvedor.Mobile.AL.Factories;
using UrlImageViewHelper;

namespace Renvedor.Mobile.AL.Campground
{
	class CampAlbumAdapter : BaseAdapter<PhotoAlbum>
	{
		Context _cContext;
		LayoutInflater _liInflater;
		List<PhotoAlbum> _lAlbums = new List<PhotoAlbum>();

		#region Constructor(s)
		public CampAlbumAdapter(Context cContext, List<PhotoAlbum> lAlbums)
		{
			this._cContext = cContext;
			this._lAlbums = lAlbums;

            // The inflater is fetched once from the context's system service and reused for every
            // cell GetView inflates.
            this._liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
		}
		#endregion
		
		#region Public Overridden Method(s)
		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			View vwCell = vConvertView;

			var photoAlbum = this._lAlbums [iPosition];
			if (photoAlbum != null) {
				// A new cell is inflated only when the adapter view offers no recycled cell.
				// Otherwise the old cell is refilled, so each field below must be set on every
				// call or it would keep a previous album's data.
				if (vConvertView == null) {
					vwCell = this._liInflater.Inflate (Resource.Layout.cell_photo, vgParent, false);
				}

                // Image
				ImageView ivAlbum = (ImageView)vwCell.FindViewById (Resource.Id.ivCampPhoto);
				if (ivAlbum != null) {
                    DeviceProfileFactory df = new DeviceProfileFactory();
                    DeviceProfile dProfile = df.Construct();
                    int iImageWidth = (dProfile.ScreenWidth < dProfile.ScreenHeight ? dProfile.ScreenHeight : dProfile.ScreenWidth);

                    // The thumbnail is always requested as a 100 by 100 crop at quality 60,
                    // whatever the screen size.
                    String sImageUrl = "https://campground.example/" + photoAlbum.Image + "?width=" + 100 + "&height=" + 100 + "&mode=crop&quality=60";
                    Bitmap bImage = ivAlbum.SetUrlDrawable(sImageUrl, Resource.Drawable.icon_placeholder, 86400000L);
				}

                TextView tvName = (TextView)vwCell.FindViewById (Resource.Id.tvPhotoTitle);
				if (tvName != null) {
                    tvName.Text = photoAlbum.Name;
				}

                TextView tvDescription = (TextView)vwCell.FindViewById (Resource.Id.tvPhotoCount);
				if (tvDescription != null) {
                    // Only counts above one add the plural s: 1 gives "1 Photo", 4 gives "4
                    // Photos".
                    tvDescription.Text = photoAlbum.ImageCount + " Photo" + (photoAlbum.ImageCount > 1 ? "s" : "");
				}
			}

			return vwCell;
		}

		public override long GetItemId (int iPosition)
		{
			// The position doubles as the ID, so an album's ID changes if the list is reordered.
			return iPosition;
		}
		
		public override int Count
		{
			get { return this._lAlbums.Count; }
		}
		
		public override PhotoAlbum this[int position]
		{
			get { return this._lAlbums[position]; }
		}
		#endregion
	}
}
