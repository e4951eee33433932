/*
 * Binds a list of general information items to list view rows, one item per row, using the shared
 * camp list item layout. Each row shows the title and a plain-text preview of the HTML
 * description. The layout's location and date fields are hidden.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using UrlImageViewHelper;
using System.Collections.Generic;

namespace Renvedor.Mobile.AL.Campground
{
	internal class CampGeneralListAdapter : BaseAdapter<Renvedor.Mobile.Models.GeneralInformationItem> 
	{
		Android.Content.Context _cContext;
		Android.Views.LayoutInflater _liInflater;

		List<Renvedor.Mobile.Models.GeneralInformationItem> _lList = new List<Renvedor.Mobile.Models.GeneralInformationItem>();
		public CampGeneralListAdapter(Android.Content.Context context, List<Renvedor.Mobile.Models.GeneralInformationItem> lList)
		{
			_cContext = context;
			_lList = lList;
			_liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}

		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
		{
			View vView = vConvertView;
			Renvedor.Mobile.Models.GeneralInformationItem oItem = _lList[iPosition];
			if (oItem != null) {
				// A recycled row from the list view is reused. Otherwise a new row is inflated
				// without being attached to the parent, as the adapter contract requires.
				vView = vConvertView ?? _liInflater.Inflate(Resource.Layout.camp_list_item, vgParent, false);
				TextView tvTitle = vView.FindViewById<TextView>(Resource.Id.campground_article_title);
				if (tvTitle != null) {
					tvTitle.Text = oItem.Title;
				}
				TextView tvDescription = vView.FindViewById<TextView>(Resource.Id.campground_article_description);
				if (tvDescription != null) {
					// Tags are stripped before the length check. A 150-character text becomes its
					// first 100 characters plus an ellipsis, 103 in all, and text of 100
					// characters or fewer is shown whole.
					string sDesc = Android.Text.Html.FromHtml(oItem.Description).ToString();
					tvDescription.Text = (!String.IsNullOrEmpty(sDesc) && sDesc.Length > 100) ? sDesc.Substring(0, 100) + "..." : sDesc;
				}
				TextView tvLocation = vView.FindViewById<TextView>(Resource.Id.campground_article_location);
				if (tvLocation != null) {
					tvLocation.Visibility = Android.Views.ViewStates.Gone;
				}
				TextView tvDate = vView.FindViewById<TextView>(Resource.Id.campground_article_date);
				if (tvDate != null) {
					tvDate.Visibility = Android.Views.ViewStates.Gone;
				}
			}

			return vView;
		}
		
		public override long GetItemId (int iPosition)
		{
			// Row ids are simply positions, so an id does not follow its item if the list changes.
			return iPosition;
		}

		public override int Count
		{
			get {
				// A null list counts as empty, so the list view shows no rows.
				if (_lList == null) {
					return 0;
				}
				return _lList.Count;
			}
		}

		public override Renvedor.Mobile.Models.GeneralInformationItem this[int iPosition]
		{
			get {  return _lList[iPosition]; }
		}
	}
}
