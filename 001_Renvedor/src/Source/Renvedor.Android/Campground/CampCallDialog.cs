/*
 * Shows a campground's reservation and information phone numbers in a dialog. The three strings
 * come from fragment Arguments on first creation and from saved state on recreation, under the
 * same keys, Reservation, Information and Alias. OnCreate fills the fields before OnCreateView
 * binds them to text views. When the device can place calls, each number is linkified and its
 * click sends an analytics event. OnStart sets the title and OnResume sizes the window to its
 * content.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Annotation;
using Android.Gms.Analytics;
using Android.Support.V4.Widget;

namespace Renvedor.Mobile.AL.Campground
{
	public class CampCallDialog : RenvedorDialog {

		/// <summary>
		/// Each field is written back in OnSaveInstanceState under the same key it is read from, so
		/// the dialog can be rebuilt.
		/// </summary>
		protected string _sReservation { get; set; }
		protected string _sInformation { get; set; }
		protected string _sCampgroundAlias { get; set; }

		/// <summary>
		/// Raises the save instance state event.
		/// </summary>
		/// <param name="bOutState">Out state.</param>
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			bOutState.PutString("Reservation", _sReservation);
			bOutState.PutString("Information", _sInformation);
			bOutState.PutString("Alias", _sCampgroundAlias);

			base.OnSaveInstanceState(bOutState);
		}

		/// <summary>
		/// Raises the create event.
		/// </summary>
		/// <param name="bSavedInstanceState">Bundle.</param>
		public override void OnCreate(Bundle bSavedInstanceState) {
			base.OnCreate(bSavedInstanceState);
			// When saved state exists, Arguments are not read at all, and only fields that are
			// still null or empty take the saved values.
			if (bSavedInstanceState != null) {
				if (String.IsNullOrEmpty(_sReservation)) {
					_sReservation = bSavedInstanceState.GetString("Reservation");
				}
				if (String.IsNullOrEmpty(_sInformation)) {
					_sInformation = bSavedInstanceState.GetString("Information");
				}
				if (String.IsNullOrEmpty(_sCampgroundAlias)) {
					_sCampgroundAlias = bSavedInstanceState.GetString("Alias");
				}
			} else if (Arguments != null) {
				_sReservation = Arguments.GetString("Reservation");
				_sInformation = Arguments.GetString("Information");
				_sCampgroundAlias = Arguments.GetString("Alias");
			}
		}

		public override void OnStart() {

			if (Dialog != null) {
				Dialog.SetTitle(Resource.String.call_dialog_title);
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

			// With attachToRoot true and a non-null container, Inflate returns the container
			// rather than the layout's own root, and FindViewById below searches within it.
			View vView = iInflater.Inflate(Resource.Layout.camp_call_dialog, vgContainer, true);

			Renvedor.Mobile.Models.DeviceProfile oDeviceProfile = new Factories.DeviceProfileFactory().Construct();

			// The analytics screen name is set only when a reservation number exists. Without call
			// capability the number is still shown, but as plain text with no links and no click
			// tracking.
			if (!String.IsNullOrEmpty(_sReservation)) {
				AnalyticsScreenName = "Call Dialog: " + _sCampgroundAlias;
				TextView tvReservation = vView.FindViewById<TextView>(Resource.Id.call_dialog_res_call_btn);
				if (tvReservation != null) {
					tvReservation.Text = _sReservation;
					if (oDeviceProfile.IsPhoneCallCapable) {
						Android.Text.Util.Linkify.AddLinks(tvReservation, Android.Text.Util.MatchOptions.PhoneNumbers);
						// The handler only sends an event: category "Campground Information", an
						// action ending in the reservation number, and the campground alias as the
						// label.
						tvReservation.Click += delegate(object sender, EventArgs e) {
							try {
								AndroidApp.App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
									.SetCategory("Campground Information")
									.SetAction("Button Click: Call Reservation" + _sReservation)
									.SetLabel(this._sCampgroundAlias)
									.Build()
								);
							} catch (Exception) { throw; }
						};
					}
				}
			}
			// The information number follows the same steps as the reservation number but leaves
			// the screen name unchanged.
			if (!String.IsNullOrEmpty(_sInformation)) {
				TextView tvInformation = vView.FindViewById<TextView>(Resource.Id.call_diaglog_info_btn);
				if (tvInformation != null) {
					tvInformation.Text = _sInformation;
					if (oDeviceProfile.IsPhoneCallCapable) {
						Android.Text.Util.Linkify.AddLinks(tvInformation, Android.Text.Util.MatchOptions.PhoneNumbers);
						tvInformation.Click += delegate(object sender, EventArgs e) {
							try {
								AndroidApp.App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
									.SetCategory("Campground Information")
									.SetAction("Button Click: Call Reservation" + _sReservation)
									.SetLabel(_sCampgroundAlias)
									.Build()
								);
							} catch (Exception) { throw; }
						};
					}
				}
			}

			return vView;
		}

		public override void OnResume() {
			// The window is sized on every resume so that it wraps the inflated content.
			Dialog.Window.SetLayout (LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
			base.OnResume ();
		}

		protected override void Dispose(bool disposing) {

			// Finally remember to call the base of the Dispose(bool disposing) method.
			base.Dispose (disposing);
		}

	}
}
