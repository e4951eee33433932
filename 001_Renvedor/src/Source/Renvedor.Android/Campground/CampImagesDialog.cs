/*
 * Shows one photo from a list full screen in a WebView. OnCreate reads the fragment arguments: a
 * serialized photo list under "Images", the index under "Position" and the campground name under
 * "Alias". It turns the list into addresses with the virtual GetImageUrls, which
 * CampCoverImagesDialog overrides for cover photos. OnCreateView loads the chosen address sized to
 * the screen's longer side and sends a screen view only when an image is loaded.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
	/// <summary>
	/// Full screen view of a photo of a campground album
	/// </summary>
	public class CampImagesDialog : RenvedorDialog
	{
		#region Fields

		/// <summary>
		/// Protected so subclasses can read what OnCreate stored.
		/// </summary>
		protected List<string> _lImageUrls;
		protected int _iPosition;
		protected string _sCampgroundAlias;

		#endregion

		#region Dialog Methods

		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);
			SetStyle(StyleNoFrame, Android.Resource.Style.Theme);

			if (Arguments != null)
			{
				_lImageUrls = GetImageUrls(Arguments.GetString("Images"));
				// A missing Position reads as 0, the first photo.
				_iPosition = Arguments.GetInt("Position");
				_sCampgroundAlias = Arguments.GetString("Alias");
			}
		}

		public override void OnStart()
		{
			if (Dialog != null)
			{
				// Back or a touch outside the photo dismisses the dialog.
				Dialog.SetCanceledOnTouchOutside(true);
				Dialog.SetCancelable(true);
			}
			base.OnStart();
		}

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			View vView = iInflater.Inflate(Resource.Layout.camp_image_dialog, vgContainer, true);

			WebView wvWebView = vView.FindViewById<WebView>(Resource.Id.w_view_camp);
			ProgressBar pbLoading = (ProgressBar)vView.FindViewById(Resource.Id.pb_cargando);
			if (pbLoading != null)
			{
				pbLoading.Visibility = ViewStates.Gone;
			}

			// An out-of-range position or a missing list leaves the view blank and sends no
			// analytics.
			if (wvWebView != null && _lImageUrls != null && _iPosition >= 0 && _iPosition < _lImageUrls.Count)
			{
				DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();
				// The longer side is used, so a 1080 by 1920 screen asks for width 1920 in either
				// orientation.
				int iSize = (oDeviceProfile.ScreenWidth < oDeviceProfile.ScreenHeight) ? oDeviceProfile.ScreenHeight : oDeviceProfile.ScreenWidth;

				wvWebView.Settings.LoadWithOverviewMode = true;
				wvWebView.Settings.UseWideViewPort = true;
				wvWebView.Settings.BuiltInZoomControls = true;
				wvWebView.LoadUrl(String.Concat(_lImageUrls[_iPosition], "?width=", iSize, "&quality=60"));

				AnalyticsScreenName = "Photo: " + _sCampgroundAlias;
			}

			return vView;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Image addresses of the serialized photos
		/// </summary>
		protected virtual List<string> GetImageUrls(string sImages)
		{
			// Null or empty input gives null, which OnCreateView treats as nothing to show.
			List<Photo> lPhotos = String.IsNullOrEmpty(sImages) ? null : SerializationHelper.DeserializeObject<List<Photo>>(sImages);
			return lPhotos == null ? null : lPhotos.ConvertAll(p => "https://campground.example/" + p.Url);
		}

		#endregion
	}
}
