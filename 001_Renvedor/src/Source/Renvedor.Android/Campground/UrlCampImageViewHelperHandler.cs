/*
 * Image-load callback. When a bitmap arrives for a favorite campground, it replaces the image with
 * two layers, the photo under a heart drawable; otherwise the view is left as loaded.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

using UrlImageViewHelper;

namespace Renvedor.Mobile.AL.Campground
{
	/// <summary>
	/// Marks the loaded picture of a favorite campground with a heart
	/// </summary>
	public class UrlCampImageViewHelperHandler : Java.Lang.Object, IUrlImageViewCallback
	{
		private Context _cContext;
		private Renvedor.Mobile.Models.Campground _cCampground;

		public UrlCampImageViewHelperHandler(Context cContext, Renvedor.Mobile.Models.Campground cCampground)
		{
			_cContext = cContext;
			_cCampground = cCampground;
		}

		public void OnLoaded(ImageView ivImageView, Bitmap bLoadedBitmap, string sUrl, bool bLoadedFromCache)
		{
			if (bLoadedBitmap != null && _cCampground != null && _cCampground.IsFavorite)
			{
				Drawable[] aLayers = { new BitmapDrawable(_cContext.Resources, bLoadedBitmap), _cContext.Resources.GetDrawable(Resource.Drawable.map_heart_bw) };
				// Alpha 128 of 255 draws the heart at about half opacity.
				aLayers[1].SetAlpha(128);

				ivImageView.SetImageDrawable(new LayerDrawable(aLayers));
			}
		}
	}
}
