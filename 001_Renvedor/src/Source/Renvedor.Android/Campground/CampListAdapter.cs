/*
 * Binds events and attractions to rows of the shared camp_list_item layout, one adapter for each
 * model type. Each adapter wraps the list passed to its constructor and reuses recycled rows when
 * the list view offers them. A row loads its photo from a URL built from the item's Photo path, or
 * shows a placeholder, and then fills title, description and location. Event rows also show a
 * formatted date, while attraction rows hide the date view. Count is 0 for a null list, and an
 * item's ID is its position.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using UrlImageViewHelper;
using System.Collections.Generic;

namespace Renvedor.Mobile.AL.Campground
{
	internal class CampEventListAdapter : BaseAdapter<Renvedor.Mobile.Models.Event> 
	{
		Android.Content.Context _cContext;
		Android.Views.LayoutInflater _liInflater;

		/// <summary>
		/// The constructor replaces this empty list, possibly with null. Count then reports 0, so
		/// no rows are requested.
		/// </summary>
		List<Renvedor.Mobile.Models.Event> _lList = new List<Renvedor.Mobile.Models.Event>();
		public CampEventListAdapter(Android.Content.Context context, List<Renvedor.Mobile.Models.Event> lList)
		{
			_cContext = context;
			_lList = lList;
			// The inflater is fetched once here and reused for every row.
			_liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}

		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
		{
			View vView = vConvertView;
			// When the item is null, nothing is bound and vConvertView is returned exactly as it
			// was passed in.
			Renvedor.Mobile.Models.Event oItem = _lList[iPosition];
			if (oItem != null) {
				// The row is inflated without attaching it, so the list view adds it itself.
				vView = vConvertView ?? _liInflater.Inflate(Resource.Layout.camp_list_item, vgParent, false);
				ImageView ivPhoto = vView.FindViewById<ImageView>(Resource.Id.campground_article_image);
				if (ivPhoto != null) {
					Android.Content.Res.Resources oResources = _cContext.Resources;
					// The Photo path goes into a fixed URL that asks for a 100x100 crop at quality
					// 60, and a progress drawable shows while the image loads. The placeholder
					// branch matters because a recycled row still holds its previous image.
					if (!String.IsNullOrEmpty(oItem.Photo))
					{
						if (ivPhoto != null) {
							Renvedor.Mobile.Models.DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();
							int iSize = (oDeviceProfile.ScreenWidth < oDeviceProfile.ScreenHeight) ? oDeviceProfile.ScreenHeight : oDeviceProfile.ScreenWidth;
							ivPhoto.SetUrlDrawable("https://renvedor.com/" + oItem.Photo + "?width=100&height=100&mode=crop&quality=60", Resource.Drawable.progress_animation, 86400000);
						}
					} else {
						ivPhoto.SetImageDrawable(oResources.GetDrawable(Resource.Drawable.camp_image_placeholder));
					}
				}
				TextView tvTitle = vView.FindViewById<TextView>(Resource.Id.campground_article_title);
				if (tvTitle != null) {
					tvTitle.Text = oItem.Title;
				}
				TextView tvDate = vView.FindViewById<TextView>(Resource.Id.campground_article_description);
				if (tvDate != null) {
					tvDate.Text = Helpers.CampgroundHelper.FormatEventDate(oItem);
				}
				TextView tvDescription = vView.FindViewById<TextView>(Resource.Id.campground_article_location);
				if (tvDescription != null) {
					// FromHtml parses the markup and ToString drops the formatting. A
					// 250-character result becomes its first 100 characters plus "...", 103 in
					// all, while 100 or fewer are shown whole.
					string sDesc = Android.Text.Html.FromHtml(oItem.Description).ToString();
					tvDescription.Text = (!String.IsNullOrEmpty(sDesc) && sDesc.Length > 100) ? sDesc.Substring(0, 100) + "..." : sDesc;
				}
				TextView tvLocation = vView.FindViewById<TextView>(Resource.Id.campground_article_date);
				// Only the first address is used. City "A" with code "B" gives "A, B", and an
				// empty code gives just "A". The else branch clears text left over from a recycled
				// row.
				if (tvLocation != null && oItem.Addresses != null && oItem.Addresses.Count > 0) {
					tvLocation.Text = oItem.Addresses[0].City + ((String.IsNullOrEmpty(oItem.Addresses[0].StateProvinceCode)) ? "" : ", ") + oItem.Addresses[0].StateProvinceCode;
				} else if (tvLocation != null) {
					tvLocation.Text = "";
				}
			}

			return vView;
		}
		
		/// <summary>
		/// The ID is the position, so it changes whenever items move in the list.
		/// </summary>
		public override long GetItemId (int iPosition)
		{
			return iPosition;
		}

		public override int Count
		{
			get {
				if (_lList == null) {
					return 0;
				}
				return _lList.Count;
			}
		}

		public override Renvedor.Mobile.Models.Event this[int position]
		{
			get {  return _lList[position]; }
		}

	}

	/// <summary>
	/// Binds attractions the same way as CampEventListAdapter, with a stricter location rule and no
	/// date.
	/// </summary>
	internal class CampAttractionListAdapter : BaseAdapter<Renvedor.Mobile.Models.Attraction> 
	{
		Android.Content.Context _cContext;
		Android.Views.LayoutInflater _liInflater;

		List<Renvedor.Mobile.Models.Attraction> _lList = new List<Renvedor.Mobile.Models.Attraction>();
		public CampAttractionListAdapter(Android.Content.Context context, List<Renvedor.Mobile.Models.Attraction> lList)
		{
			_cContext = context;
			_lList = lList;
			_liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}

		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
		{
			View vView = vConvertView;
			Renvedor.Mobile.Models.Attraction oItem = _lList[iPosition];
			if (oItem != null) {
				vView = vConvertView ?? _liInflater.Inflate(Resource.Layout.camp_list_item, vgParent, false);
				ImageView ivPhoto = vView.FindViewById<ImageView>(Resource.Id.campground_article_image);
				if (ivPhoto != null) {
					Android.Content.Res.Resources oResources = _cContext.Resources;
					if (!String.IsNullOrEmpty(oItem.Photo))
					{
						if (ivPhoto != null) {
							Renvedor.Mobile.Models.DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();
							int iSize = (oDeviceProfile.ScreenWidth < oDeviceProfile.ScreenHeight) ? oDeviceProfile.ScreenHeight : oDeviceProfile.ScreenWidth;
							ivPhoto.SetUrlDrawable("https://renvedor.com/" + oItem.Photo + "?width=100&height=100&mode=crop&quality=60", Resource.Drawable.progress_animation, 86400000);
						}
					} else {
						ivPhoto.SetImageDrawable(oResources.GetDrawable(Resource.Drawable.camp_image_placeholder));
					}
				}
				TextView tvTitle = vView.FindViewById<TextView>(Resource.Id.campground_article_title);
				if (tvTitle != null) {
					tvTitle.Text = oItem.Title;
				}
				// The description goes into campground_article_description, the view that event
				// rows fill with the date.
				TextView tvDescription = vView.FindViewById<TextView>(Resource.Id.campground_article_description);
				if (tvDescription != null) {
					string sDesc = Android.Text.Html.FromHtml(oItem.Description).ToString();
					tvDescription.Text = (!String.IsNullOrEmpty(sDesc) && sDesc.Length > 100) ? sDesc.Substring(0, 100) + "..." : sDesc;
				}
				TextView tvLocation = vView.FindViewById<TextView>(Resource.Id.campground_article_location);
				// Location is shown only when both City and the state code are non-empty, for
				// example "A, B". Otherwise it is cleared.
				if (tvLocation != null && oItem.Addresses != null && oItem.Addresses.Count > 0 && !String.IsNullOrEmpty(oItem.Addresses[0].City) && !String.IsNullOrEmpty(oItem.Addresses[0].StateProvinceCode)) {
					tvLocation.Text = oItem.Addresses[0].City + ", " + oItem.Addresses[0].StateProvinceCode;
				} else if (tvLocation != null) {
					tvLocation.Text = "";
				}
				TextView tvDate = vView.FindViewById<TextView>(Resource.Id.campground_article_date);
				if (tvDate != null) {
					// Attractions have no date, so the view is set to Gone and takes no space in
					// the row.
					tvDate.Visibility = Android.Views.ViewStates.Gone;
				}
			}

			return vView;
		}
		
		public override long GetItemId (int iPosition)
		{
			return iPosition;
		}

		public override int Count
		{
			get {
				if (_lList == null) {
					return 0;
				}
				return _lList.Count;
			}
		}

		/// <summary>
		/// The indexer has no null check, unlike Count, and it relies on List bounds checking.
		/// </summary>
		public override Renvedor.Mobile.Models.Attraction this[int position]
		{
			get {  return _lList[position]; }
		}

	}
}
