/*
 * Renders HotDeal items into cell_campground_activity cells. Each cell shows an image, a title, a
 * description prefixed by a bold validity-date line, and a "Use Code" line with the deal's code.
 * The image comes from the deal's Photo path through UrlImageViewHelper, or is the placeholder
 * drawable when no Photo is set. The description is first flattened from HTML to plain text and
 * shortened. It is then joined with the date markup and parsed as HTML again, so only the date
 * label is bold. The location field of the cell layout is hidden for every deal.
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
	class CampHotDealListAdapter : BaseAdapter<HotDeal>
	{
		Context _cContext;
		LayoutInflater _liInflater;
		List<HotDeal> _lList = new List<HotDeal>();

		#region Constructor(s)
        public CampHotDealListAdapter(Context context, List<HotDeal> lActivities)
		{
            this._cContext = context;
            this._lList = lActivities;

            this._liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}
		#endregion
		
		#region Public Overridden Method(s)
		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			View vwCell = vConvertView;

            var item = this._lList[iPosition];
			if (item != null) {
				if (vConvertView == null) {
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
                            Bitmap bImage = ivLogo.SetUrlDrawable(sImageUrl, Resource.Drawable.icon_placeholder, 86400000L);
                        }
                    }
                    else
                    {
                        // Setting the placeholder explicitly matters for recycled cells, which
                        // would otherwise keep the image of the deal last shown in them.
                        ivLogo.SetImageDrawable(resources.GetDrawable(Resource.Drawable.icon_placeholder));
                    }
                }

				TextView tvTitle = (TextView)vwCell.FindViewById (Resource.Id.tvTitle);
				if (tvTitle != null) {
					tvTitle.Text = item.Title;
				}

				TextView tvDescription = (TextView)vwCell.FindViewById (Resource.Id.tvDescription);
				if (tvDescription != null) {
                    // Parsing the HTML and calling ToString drops the description's tags, so the
                    // length cut below counts only visible characters.
                    String sText = Android.Text.Html.FromHtml(item.Description).ToString();
                    // Text over 100 characters is cut to its first 100 plus "...": a 150-character
                    // description becomes 103 characters.
                    sText = (!String.IsNullOrEmpty(sText) && sText.Length > 100 ? sText.Substring(0, 100) + "..." : sText);

                    String sValidDates = "";
                    // The date line is added only when the formatted start differs from "January
                    // 01, 2000" and the formatted end differs from "December 31, 2039". If either
                    // one matches, the description is shown with no dates.
                    if (item.ValidStartDate.ToString("MMMM dd, yyyy") != "January 01, 2000" && item.ValidEndDate.ToString("MMMM dd, yyyy") != "December 31, 2039")
                    {
                        sValidDates = "<b>Valid: </b>";
                        // Equal start and end values, compared including time of day, show a
                        // single date; otherwise a "start - end" range is shown.
                        if (item.ValidStartDate == item.ValidEndDate)
                        {
                            sValidDates += item.ValidStartDate.ToString("MMMM dd, yyyy") + "<br /><br />";
                        }
                        else
                        {
                            sValidDates += item.ValidStartDate.ToString("MMMM dd, yyyy") + " - " + item.ValidEndDate.ToString("MMMM dd, yyyy") + "<br /><br />";
                        }
                    }

                    // The date markup and the shortened text are parsed together, so the two <br
                    // /> tags leave a blank line between the dates and the description.
                    tvDescription.TextFormatted = Html.FromHtml(sValidDates + sText);
				}

                TextView tvLocation = (TextView)vwCell.FindViewById (Resource.Id.tvLocation);
				if (tvLocation != null)
				{
                    // Deals fill no location, so this field is always hidden.
                    tvLocation.Visibility = ViewStates.Gone;
				}

                TextView tvTime = (TextView)vwCell.FindViewById (Resource.Id.tvTime);
				if (tvTime != null)
				{
                    // The code is appended as is, so a null code leaves just "Use Code: ".
                    tvTime.Text = "Use Code: " + item.Code;
                }
			}

			return vwCell;
		}
		
		public override long GetItemId (int iPosition)
		{
			return iPosition;
		}
		
		public override int Count
		{
			get 
			{ 
				// A null list reports zero items, so the adapter view shows nothing instead of
				// failing on Count.
				if (this._lList == null) {
					return 0;
				}
				
				return this._lList.Count; 
			}
		}
		
		public override HotDeal this[int position]
		{
            get { return this._lList[position]; }
		}
		#endregion
	}
}
