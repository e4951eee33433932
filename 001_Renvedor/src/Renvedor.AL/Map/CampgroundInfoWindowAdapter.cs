/*
 * Fills the Google Maps info window for campground markers. The constructor loads the campground
 * list once, and only when the content profile reports data available; every later call reuses
 * that list. Each GetInfoContents call inflates a fresh layout and copies the marker's title and
 * HTML snippet into it. It then finds the campground whose Name equals the marker title and sets
 * the logo image from that campground's segmentation. GetInfoWindow returns null, so the map keeps
 * its default window frame and asks for contents instead.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Util;
using Java.Lang;
using Renvedor.AndroidApp;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.AL.Map
{
    public class CampgroundInfoWindowAdapter: Java.Lang.Object, GoogleMap.IInfoWindowAdapter
	{
		LayoutInflater _liInflater;
		/// <summary>
		/// Stays null when no data was available at construction, and GetInfoContents then shows
		/// the title and snippet without a logo.
		/// </summary>
		List<Campground> _cCampgrounds;
		CampgroundsBLL _cCampgroundsBLL;

		public CampgroundInfoWindowAdapter()
		{
			ContentProfile contentProfile = new ContentProfileFactory().Construct();

			if (contentProfile.IsDataAvailable)
			{
				_cCampgroundsBLL = new CampgroundsBLL(contentProfile);
				_cCampgrounds = _cCampgroundsBLL.GetCampgrounds();
			}
		}

		public View GetInfoWindow (Marker marker)
		{
			return null;
		}

		public View GetInfoContents (Marker mMarker)
		{
			_liInflater = (LayoutInflater)Application.Context.GetSystemService (Context.LayoutInflaterService);

			// A new view is inflated with no parent on every call, so nothing from an earlier
			// marker carries over.
			View vInfoWindow = _liInflater.Inflate (Resource.Layout.CampgroundInfoWindow, null);
			TextView tvInfoTitle = (TextView)vInfoWindow.FindViewById (Resource.Id.InfoTitle);
			TextView tvInfoSnippet = (TextView)vInfoWindow.FindViewById (Resource.Id.InfoSnippet);

			if (tvInfoTitle != null)
			{
				tvInfoTitle.Text = mMarker.Title;
			}

			if (tvInfoSnippet != null)
			{
				// Html.FromHtml turns markup in the snippet into styled text instead of showing
				// the tags.
				tvInfoSnippet.TextFormatted = Html.FromHtml (mMarker.Snippet);
			}

			if (_cCampgrounds != null && _cCampgroundsBLL != null)
			{
                ImageView ivLogo = (ImageView)vInfoWindow.FindViewById(Resource.Id.LogoIndicator);
                // The match is an exact, case-sensitive comparison of Name with the marker title,
                // and Find takes the first hit. With no hit, the logo view keeps whatever the
                // layout gives it.
                Campground cCampground = _cCampgrounds.Find(c => c.Name == mMarker.Title);

                if (cCampground != null && ivLogo != null && cCampground != null)
                {
                    Resources rResource = Application.Context.Resources;

                    // Each of the four segmentation values maps to its own drawable.
                    if (cCampground.Segmentation == Campground.SegmentationTypes.Standard)
                    {
                        ivLogo.SetImageDrawable(rResource.GetDrawable(Resource.Drawable.icons_15));
                    }
                    else if (cCampground.Segmentation == Campground.SegmentationTypes.Holiday)
                    {
                        ivLogo.SetImageDrawable(rResource.GetDrawable(Resource.Drawable.icons_10)); //holidays
                    }
                    else if (cCampground.Segmentation == Campground.SegmentationTypes.Resort)
                    {
                        ivLogo.SetImageDrawable(rResource.GetDrawable(Resource.Drawable.icons_14)); //resorts
                    }
                    else if (cCampground.Segmentation == Campground.SegmentationTypes.Journey)
                    {
                        ivLogo.SetImageDrawable(rResource.GetDrawable(Resource.Drawable.icons_12)); //journeys
                    }
                }
            }

			return vInfoWindow;
		}
	}
}
