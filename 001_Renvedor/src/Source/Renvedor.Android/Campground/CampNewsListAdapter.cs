/*
 * Binds a list of news items to rows of the shared camp list item layout, one item per row. Each
 * row shows a cropped thumbnail from the photo path or a placeholder image, the title, and a
 * plain-text preview of the HTML description cut at 100 characters.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using UrlImageViewHelper;
using System.Collections.Generic;

namespace Renvedor.Mobile.AL.Campground
{
	internal class CampNewsListAdapter : BaseAdapter<Renvedor.Mobile.Models.News> 
	{
		Android.Content.Context _cContext;
		Android.Views.LayoutInflater _liInflater;

		List<Renvedor.Mobile.Models.News> _lList = new List<Renvedor.Mobile.Models.News>();
		public CampNewsListAdapter(Android.Content.Context context, List<Renvedor.Mobile.Models.News> lList)
		{
			_cContext = context;
			_lList = lList;
			_liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}

		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
		{
			View vView = vConvertView;
			Renvedor.Mobile.Models.News oItem = _lList[iPosition];
			if (oItem != null) {
				// Rows handed back by the list view are reused, so every field below is set again
				// on each bind.
				vView = vConvertView ?? _liInflater.Inflate(Resource.Layout.camp_list_item, vgParent, false);
				ImageView ivPhoto = vView.FindViewById<ImageView>(Resource.Id.campground_article_image);
				if (ivPhoto != null) {
					Android.Content.Res.Resources oResources = _cContext.Resources;
					if (!String.IsNullOrEmpty(oItem.Photo))
					{
						if (ivPhoto != null) {
							Renvedor.Mobile.Models.DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();
							int iSize = (oDeviceProfile.ScreenWidth < oDeviceProfile.ScreenHeight) ? oDeviceProfile.ScreenHeight : oDeviceProfile.ScreenWidth;
							// Thumbnails are requested at a fixed 100 by 100, cropped, with
							// progress_animation passed as the default drawable.
							ivPhoto.SetUrlDrawable("https://renvedor.com/" + oItem.Photo + "?width=100&height=100&mode=crop&quality=60", Resource.Drawable.progress_animation, 86400000);
						}
					} else {
						// The placeholder is set explicitly, so a recycled row never keeps the
						// previous item's photo.
						ivPhoto.SetImageDrawable(oResources.GetDrawable(Resource.Drawable.camp_image_placeholder));
					}
				}
				TextView tvTitle = vView.FindViewById<TextView>(Resource.Id.campground_article_title);
				if (tvTitle != null) {
					tvTitle.Text = oItem.Title;
				}
				TextView tvDescription = vView.FindViewById<TextView>(Resource.Id.campground_article_description);
				if (tvDescription != null) {
					string sDesc = Android.Text.Html.FromHtml(oItem.Description).ToString();
					// A description over 100 characters after tag stripping is cut to 100 plus an
					// ellipsis. Shorter text is shown whole.
					tvDescription.Text = (!String.IsNullOrEmpty(sDesc) && sDesc.Length > 100) ? sDesc.Substring(0, 100) + "..." : sDesc;
				}
			}

			return vView;
		}
		
		public override long GetItemId (int iPosition)
		{
			// Ids are positions, so they do not stay with an item if the list is reordered.
			return iPosition;
		}

		public override int Count
		{
			get {
				if (_lList == null) {
					// A null list counts as empty rather than failing.
					return 0;
				}
				return _lList.Count;
			}
		}

		public override Renvedor.Mobile.Models.News this[int position]
		{
			get {  return _lList[position]; }
		}

	}
}
