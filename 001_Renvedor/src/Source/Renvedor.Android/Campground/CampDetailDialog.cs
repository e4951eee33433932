/*
 * Shows one camp detail record in a dialog with no title bar. The dialog shows a photo, a title,
 * an HTML description with clickable links and up to three extra detail lines. The record comes
 * from the constructor. OnSaveInstanceState writes it to the saved state as a serialized string,
 * and OnCreate reads it back when the fragment is recreated through the parameterless constructor.
 * OnCreateView fills the inflated layout from the record and hides the photo and any detail line
 * that has no value. OnResume then sizes the window to its content. CampDetail, the serializable
 * record the dialog shows, is declared here too.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Util;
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
using Renvedor.Mobile.AL.Helpers;

namespace Renvedor.Mobile.AL.Campground
{
	/// <summary>
	/// Camp detail dialog.
	/// </summary>
	public class CampDetailDialog : RenvedorDialog {
		/// <summary>
		/// Gets or sets the camp detail item.
		/// </summary>
		/// <value>The camp detail item.</value>
		protected CampDetail _cdItem { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Renvedor.Mobile.AL.Campground.CampDetailDialog"/> class.
		/// </summary>
		public CampDetailDialog() {

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Renvedor.Mobile.AL.Campground.CampDetailDialog"/> class.
		/// </summary>
		/// <param name="ciItem">Camp detail item.</param>
		public CampDetailDialog(CampDetail ciItem)
		{
			_cdItem = ciItem;
		}

		/// <summary>
		/// Raises the save instance state event.
		/// </summary>
		/// <param name="bOutState">Out state.</param>
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			// Stored as a string under the same key OnCreate reads, so the record survives the
			// fragment being destroyed and rebuilt.
			string sCampItem = SerializationHelper.SerializeObject<CampDetail>(_cdItem);
			bOutState.PutString("CampDetail", sCampItem);
	
			base.OnSaveInstanceState(bOutState);
		}

		/// <summary>
		/// Raises the create event.
		/// </summary>
		/// <param name="bSavedInstanceState">Bundle.</param>
		public override void OnCreate(Bundle bSavedInstanceState) {
			if (bSavedInstanceState != null) {
				// Restores only when no record is set yet, so a record already given to the
				// constructor is not replaced by saved state.
				if (_cdItem == null) {
					string sAdItem = bSavedInstanceState.GetString("CampDetail");
					if (!String.IsNullOrEmpty(sAdItem)) {
						_cdItem = SerializationHelper.DeserializeObject<CampDetail>(sAdItem);
					}
				}
			}

			base.OnCreate(bSavedInstanceState);
		}
		
		/// <summary>
		/// Raises the create view event.
		/// </summary>
		/// <param name="iInflater">Inflater.</param>
		/// <param name="vgContainer">Container.</param>
		/// <param name="bSavedInstanceState">Saved instance state.</param>
		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState) {

			/* This removes the title */
			Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

			View vView = iInflater.Inflate(Resource.Layout.camp_detail_dialog, vgContainer, true);

			if (_cdItem != null) {
				ImageView ivPhoto = vView.FindViewById<ImageView>(Resource.Id.campground_detail_img);
				AnalyticsScreenName = _cdItem.Type + ": " + _cdItem.CampgroundAlias + ": " + _cdItem.Title;
				if (ivPhoto != null) {
					if (!String.IsNullOrEmpty(_cdItem.PhotoUrl))
					{
						if (ivPhoto != null) {
							Renvedor.Mobile.Models.DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();
							// The longer screen side is the requested width, whatever the
							// orientation. For a 1080 by 1920 screen, iSize is 1920, and the URL
							// asks for width 1920, height 400, cropped.
							int iSize = (oDeviceProfile.ScreenWidth < oDeviceProfile.ScreenHeight) ? oDeviceProfile.ScreenHeight : oDeviceProfile.ScreenWidth;
							ivPhoto.SetScaleType(ImageView.ScaleType.FitCenter);
							ivPhoto.SetUrlDrawable(String.Concat("https://renvedor.com/", _cdItem.PhotoUrl, "?width=", iSize, "&height=400&mode=crop&quality=60"), Resource.Drawable.progress_animation, 86400000);
						}
					} else {
						// With no photo path, the image view is removed from the layout rather
						// than left as empty space.
						ivPhoto.Visibility = Android.Views.ViewStates.Gone;
					}
				}

				TextView tvTitle = vView.FindViewById<TextView>(Resource.Id.campground_detail_title);
				if (tvTitle != null) {
					tvTitle.Text = _cdItem.Title;
				}

				TextView tvDescription = vView.FindViewById<TextView>(Resource.Id.campground_detail_desc);
				if (tvDescription != null && !String.IsNullOrEmpty(_cdItem.Description))
				{
					try {
						tvDescription.TextFormatted = Html.FromHtml(_cdItem.Description);
						tvDescription.Clickable = true;
						// LinkMovementMethod is what makes links inside the formatted text respond
						// to taps.
						tvDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
					} catch (Exception oException) {
						// If HTML parsing throws, the raw description is shown as plain text, tags
						// included.
						tvDescription.Text = _cdItem.Description;
					}
				}

				TextView tvDetail1 = vView.FindViewById<TextView>(Resource.Id.campground_detail_one);
				if (tvDetail1 != null) {
					// All three detail lines follow the same rule: a null or empty value hides its
					// view, so the layout closes up around the remaining lines.
					if (String.IsNullOrEmpty(_cdItem.Detail1)) {
						tvDetail1.Visibility = Android.Views.ViewStates.Gone;
					}
					else
					{
						tvDetail1.Text = _cdItem.Detail1;
					}
				}

				TextView tvDetail2 = vView.FindViewById<TextView>(Resource.Id.campground_detail_two);
				if (tvDetail2 != null) {
					if (String.IsNullOrEmpty(_cdItem.Detail2)) {
						tvDetail2.Visibility = Android.Views.ViewStates.Gone;
					} else {
						tvDetail2.Text = _cdItem.Detail2;
					}
				}

				TextView tvDetail3 = vView.FindViewById<TextView>(Resource.Id.campground_detail_three);
				if (tvDetail3 != null) {
					if (String.IsNullOrEmpty(_cdItem.Detail3)) {
						tvDetail3.Visibility = Android.Views.ViewStates.Gone;
					} else {
						tvDetail3.Text = _cdItem.Detail3;
					}
				}
			}
			return vView;
		}

		public override void OnResume() {
			// The window is set to wrap its content on each resume, so the dialog is only as large
			// as its filled layout.
			Dialog.Window.SetLayout (LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
			base.OnResume ();
		}

		protected override void Dispose(bool disposing) {

			// Finally remember to call the base of the Dispose(bool disposing) method.
			base.Dispose (disposing);
		}
	}

	/// <summary>
	/// Camp detail.
	/// </summary>
	[Serializable()]
	public class CampDetail
	{
		/// <summary>
		/// These properties are the record the dialog serializes into its saved state. The dialog
		/// does not show ReserveUrl.
		/// </summary>
		public string CampgroundID { get; set; }
		public string CampgroundAlias { get; set; }
		public string Type { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string PhotoUrl { get; set; }
		public string Detail1 { get; set; }
		public string Detail2 { get; set; }
		public string Detail3 { get; set; }
		public string ReserveUrl { get; set; }

		public CampDetail() 
		{
		}

		/// <summary>
		/// Copies each argument into a property. ReserveUrl has no parameter and stays null.
		/// </summary>
		public CampDetail(string sAlias, string sCampgroundID, string sTitle, string sDescription, string sPhotoUrl, string sDetail1, string sDetail2, string sDetail3)
		{
			CampgroundAlias = sAlias;
			CampgroundID = sCampgroundID;
			Type = sTitle;
			Title = sTitle;
			Description = sDescription;
			PhotoUrl = sPhotoUrl;
			Detail1 = sDetail1;
			Detail2 = sDetail2;
			Detail3 = sDetail3;
		}

	}

}
