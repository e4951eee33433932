/*
 * Shows one campground image inside a WebView in a frameless dialog, so the image can be zoomed
 * and scrolled. The image path and campground alias come from the fragment arguments on first
 * creation and from the saved state on recreation, both under the keys ImageUrl and Alias.
 * OnCreateView builds a small HTML page that centres the image on black, sized from the device
 * profile, and loads it on the UI thread. With no image path, the web view and progress bar are
 * hidden. OnStart lets a tap outside the dialog or the back key close it.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using System.Diagnostics;
using UrlImageViewHelper;
using Android.Text;
using Android.Text.Method;
using Android.Content.Res;
using Android.Text.Util;
using System;
using Renvedor.AndroidApp;
using Android.Gms.Analytics;
using Android.Net;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;
using Android.Provider;
using Android.Webkit;
using Renvedor.Mobile.AL.Campground;

namespace Renvedor.Mobile.AL.Campground
{
	public class CampImageDialog : RenvedorDialog {

		private WebView _wvWebView;

		/// <summary>
		/// Relative image path added after the site's base address. If it is empty, the web view
		/// and progress bar are hidden.
		/// </summary>
		protected string _sImageUrl { get; set; }
		protected string _sInformation { get; set; }
		protected string _sCampgroundAlias { get; set; }

		/// <summary>
		/// Raises the save instance state event.
		/// </summary>
		/// <param name="bOutState">Out state.</param>
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			// Written under the same keys the arguments use, so OnCreate reads both sources the
			// same way.
			bOutState.PutString("ImageUrl", _sImageUrl);
			bOutState.PutString("Alias", _sCampgroundAlias);

			base.OnSaveInstanceState(bOutState);
		}

		/// <summary>
		/// Raises the create event.
		/// </summary>
		/// <param name="bSavedInstanceState">Bundle.</param>
		public override void OnCreate(Bundle bSavedInstanceState) {
			base.OnCreate(bSavedInstanceState);
			// SetStyle has to run here, before the dialog itself is created, for the frameless
			// theme to take effect.
			SetStyle(DialogFragment.StyleNoFrame, Android.Resource.Style.Theme);
			// Saved state wins over arguments. Arguments are read only on first creation, and a
			// value already set is not overwritten from saved state.
			if (bSavedInstanceState != null) {
				if (String.IsNullOrEmpty(_sImageUrl)) {
					_sImageUrl = bSavedInstanceState.GetString("ImageUrl");
				}
				if (String.IsNullOrEmpty(_sCampgroundAlias)) {
					_sCampgroundAlias = bSavedInstanceState.GetString("Alias");
				}
			} else if (Arguments != null) {
				_sImageUrl = Arguments.GetString("ImageUrl");
				_sCampgroundAlias = Arguments.GetString("Alias");
			}
		}

		public override void OnStart() {

			if (Dialog != null) {
				Dialog.SetCanceledOnTouchOutside(true);
				Dialog.SetCancelable(true);
			}
			base.OnStart();
		} 

		public override Dialog OnCreateDialog(Bundle bSavedInstanceState)
		{

			return base.OnCreateDialog(bSavedInstanceState);
		}

		/// <summary>
		/// Raises the create view event.
		/// </summary>
		/// <param name="iInflater">Inflater.</param>
		/// <param name="vgContainer">Container.</param>
		/// <param name="bSavedInstanceState">Saved instance state.</param>
		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState) {

			View vView = iInflater.Inflate(Resource.Layout.camp_image_dialog, vgContainer, true);

			_wvWebView = vView.FindViewById<WebView>(Resource.Id.w_view_camp);
			ProgressBar pbLoading = (ProgressBar)vView.FindViewById(Resource.Id.pb_cargando);
			if (_wvWebView != null && pbLoading != null) {
				
				if (!String.IsNullOrEmpty(_sImageUrl)) {			
					if (_wvWebView != null) {			
						/* We explicitly don't want to use the width of the app here, as prior to load we don't know how wide it is, and webview doesn't
					 * have a way of wrapping the content - SO WE use screen width instead. */
						Renvedor.Mobile.Models.DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();
						// The longer screen side is the requested width. On a 1080 by 1920 screen,
						// the image is fetched at width 1920.
						int iSize = (oDeviceProfile.ScreenWidth < oDeviceProfile.ScreenHeight) ? oDeviceProfile.ScreenHeight : oDeviceProfile.ScreenWidth;
						_wvWebView.LoadUrl(String.Concat("https://renvedor.com/", _sImageUrl, "?width=", iSize, "&quality=60"));
						_wvWebView.Settings.LoadsImagesAutomatically = true;
						_wvWebView.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;
						_wvWebView.Settings.BuiltInZoomControls = true;
						_wvWebView.Settings.SetSupportZoom(true);
						_wvWebView.Settings.LoadWithOverviewMode = true;
						_wvWebView.Settings.UseWideViewPort = true;
						_wvWebView.ScrollBarStyle = Android.Views.ScrollbarStyles.OutsideOverlay;
						_wvWebView.ScrollbarFadingEnabled = true;
						_wvWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);
						string sHtml = "";
						// In portrait the image is stretched to the page width, and in landscape
						// to the page height. Absolute positioning with zero offsets and auto
						// margins centres it.
						if (oDeviceProfile.Orientation == DeviceProfile.OrientationTypes.Portrait) {
							 sHtml = String.Concat("<html><body style=\"text-align: center; background-color: black; vertical-align: center;\"><img style='margin: auto;position: absolute;top: 0; left: 0; bottom: 0; right: 0;' src = \"https://renvedor.com/", _sImageUrl, "?width=", iSize, "&quality=60\" width='100%'/></body></html>");
						} else {
							sHtml = String.Concat("<html><body style=\"text-align: center; background-color: black; vertical-align: center;\"><img style='margin: auto;position: absolute;top: 0; left: 0; bottom: 0; right: 0;' src = \"https://renvedor.com/", _sImageUrl, "?width=", iSize, "&quality=60\" height='100%'/></body></html>");
						}
						string sMime = "text/html";
						string sEncoding = "utf-8";

						if (Activity != null) {
							Activity.RunOnUiThread (() => {
								// The generated page replaces what LoadUrl started. The img src is
								// an absolute address, so the base URL given here is not needed to
								// resolve it.
								_wvWebView.LoadDataWithBaseURL("notreal/", sHtml, sMime, sEncoding, null);
								_wvWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);
						    });
						}

					}
					AnalyticsScreenName = "Site Map: " + _sCampgroundAlias;
				} else {
					// Without an image path, both the web view and its loading indicator are
					// removed.
					_wvWebView.Visibility = Android.Views.ViewStates.Gone;
					pbLoading.Visibility = Android.Views.ViewStates.Gone;
				}
			}
			return vView;
		}

		private void ivImageView_Click(object sender, EventArgs e) {
			Dialog.Dismiss();
		} 

		public override void OnResume() {
			base.OnResume();
		}

		protected override void Dispose(bool bDisposing) {

			// Finally remember to call the base of the Dispose(bool disposing) method.
			base.Dispose (bDisposing);
		}
	}

}
