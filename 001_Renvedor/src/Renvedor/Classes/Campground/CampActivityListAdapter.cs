/*
 * Binds a list of Activity models to list-view rows, inflating the campground activity cell and
 * filling its photo, title, description excerpt and city/state line. The constructor keeps the
 * caller's list by reference; Count treats a null list as empty, while GetView and the indexer
 * read the same list by position. A new cell is inflated only when no recycled view is supplied,
 * so each call writes every text field again and hides the time view.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Renvedor.Mobile.Models;
using Android.OS;
using Android.Text;
using UrlImageViewHelper;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.Mobile.AL.Campground
{
	class CampActivityListAdapter : BaseAdapter<Activity>
	{
		Context _cContext;
		LayoutInflater _liInflater;
		List<Activity> _lList = new List<Activity>();

		#region Constructor(s)
        public CampActivityListAdapter(Context context, List<Activity> lActivities)
		{
            this._cContext = context;
            this._lList = lActivities;

            // The inflater is fetched once from the context and reused for every row.
            this._liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}
		#endregion
		
		#region Public Overridden Method(s)
		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			View vwCell = vConvertView;

            var item = this._lList[iPosition];
			// A null entry skips binding and returns the recycled view as given, which may itself
			// be null.
			if (item != null) {
				if (vConvertView == null) {
                    // Passing false for attachToRoot lets the parent supply layout parameters
                    // while the list view adds the row itself.
                    vwCell = this._liInflater.Inflate(Resource.Layout.cell_campground_activity, vgParent, false);
                }

                ImageView ivLogo = (ImageView)vwCell.FindViewById (Resource.Id.ivActivity);
                if (ivLogo != null)
                {
                    Android.Content.Res.Resources resources = this._cContext.Resources;

                    if (!string.IsNullOrEmpty(item.Photo))
                    {
                        if (ivLogo != null)
                        {
                            // Determine device size
                            DeviceProfileFactory df = new DeviceProfileFactory();
                            DeviceProfile dProfile = df.Construct();
                            int iImageWidth = (dProfile.ScreenWidth < dProfile.ScreenHeight ? dProfile.ScreenHeight : dProfile.ScreenWidth);

                            String sImageUrl = "https://campground.example/" + item.Photo + "?width=" + 100 + "&height=" + 100 + "&mode=crop&quality=60";
                            // UrlImageViewHelper fetches the cropped 100 by 100, quality 60 image
                            // for the view and uses icon_placeholder as the fallback drawable.
                            Bitmap bImage = ivLogo.SetUrlDrawable(sImageUrl, Resource.Drawable.icon_placeholder, 86400000L);
                        }
                    }
                    else
                    {
                        // Without a photo the placeholder is set explicitly, so a recycled cell
                        // does not keep the previous row's picture.
                        ivLogo.SetImageDrawable(resources.GetDrawable(Resource.Drawable.icon_placeholder));
                    }
                }

				TextView tvTitle = (TextView)vwCell.FindViewById (Resource.Id.tvTitle);
				if (tvTitle != null) {
					tvTitle.Text = item.Title;
				}

				TextView tvDescription = (TextView)vwCell.FindViewById (Resource.Id.tvDescription);
				if (tvDescription != null) {
                    // FromHtml turns the HTML description into styled text; ToString keeps only
                    // the plain characters.
                    String sText = Android.Text.Html.FromHtml(item.Description).ToString();

                    // A 250-character description shows its first 100 characters plus "...",
                    // giving 103 characters; 100 or fewer are shown unchanged.
                    tvDescription.Text = (!String.IsNullOrEmpty(sText) && sText.Length > 100 ? sText.Substring(0, 100) + "..." : sText);
				}

                TextView tvLocation = (TextView)vwCell.FindViewById (Resource.Id.tvLocation);
				// Only the first address is used, and only when it has both a city and a state
				// code, giving "City, ST"; otherwise the line is cleared.
				if (tvLocation != null && item.Addresses != null && item.Addresses.Count > 0 && !string.IsNullOrEmpty(item.Addresses[0].City) && !string.IsNullOrEmpty(item.Addresses[0].StateProvinceCode)) {
					tvLocation.Text = item.Addresses[0].City + (string.IsNullOrEmpty(item.Addresses[0].StateProvinceCode) ? "" : ", ") + item.Addresses[0].StateProvinceCode;
				} else if (tvLocation != null) {
					tvLocation.Text = "";
				}

                TextView tvTime = (TextView)vwCell.FindViewById (Resource.Id.tvTime);
				if (tvTime != null) {
                    tvTime.Visibility = ViewStates.Gone;
                }
			}

			return vwCell;
		}
		
		public override long GetItemId (int iPosition)
		{
			// The row position doubles as the item id.
			return iPosition;
		}
		
		public override int Count
		{
			get 
			{ 
				if (this._lList == null) {
					return 0;
				}
				
				return this._lList.Count; 
			}
		}
		
		public override Activity this[int position]
		{
            get { return this._lList[position]; }
		}
		#endregion
	}
}
