/*
 * Builds Google Maps info-window contents from a marker. GetInfoWindow returns null, so the map
 * keeps its default frame and calls GetInfoContents. That method inflates the campground info
 * layout anew on each call, sets the title from the marker and renders the snippet as HTML.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Util;
using Java.Lang;
using Renvedor.AndroidApp;

namespace Renvedor.AL.Map
{
	public class CustomCampgroundInfoWindowAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
	{
		LayoutInflater _liInflater;
		ViewGroup _vgInfoWindow;
		TextView _tvInfoTitle;
		TextView _tvInfoSnippet;
		Button _bInfoButton;
		OnInfoWindowElemTouchListener _oInfoButtonListener;

		/// <summary>
		/// Keeps references to the supplied window views and to the button's touch listener.
		/// </summary>
		public CustomCampgroundInfoWindowAdapter(ViewGroup vgInfoWindow, TextView tvInfoTitle, TextView tvInfoSnippet, Button bInfoButton, OnInfoWindowElemTouchListener oInfoButtonListener)
		{
			_vgInfoWindow = vgInfoWindow;
			_tvInfoTitle = tvInfoTitle;
			_tvInfoSnippet = tvInfoSnippet;
			_bInfoButton = bInfoButton;
			_oInfoButtonListener = oInfoButtonListener;
		}

		public View GetInfoWindow (Marker marker)
		{
			return null;
		}

		public View GetInfoContents (Marker mMarker)
		{
			_liInflater = (LayoutInflater)Application.Context.GetSystemService (Context.LayoutInflaterService);

			// Inflated without a parent, so each marker gets its own detached view.
			View vInfoWindow = _liInflater.Inflate (Resource.Layout.CampgroundInfoWindow, null);
			TextView tvInfoTitle = (TextView)vInfoWindow.FindViewById (Resource.Id.InfoTitle);
			TextView tvInfoSnippet = (TextView)vInfoWindow.FindViewById (Resource.Id.InfoSnippet);

			// If the layout lacks either id, FindViewById yields null and that field is left
			// unset.
			if (tvInfoTitle != null)
			{
				tvInfoTitle.Text = mMarker.Title;
			}

			if (tvInfoSnippet != null)
			{
				tvInfoSnippet.TextFormatted = Html.FromHtml (mMarker.Snippet);
			}

			return vInfoWindow;
		}
	}
}
