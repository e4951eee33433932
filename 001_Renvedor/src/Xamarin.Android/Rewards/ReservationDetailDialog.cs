/*
 * Shows one rewards reservation in a dialog, keeping the ReservationDetail in _oObject and
 * serializing it into the saved state so a recreated dialog can restore it. OnCreate gets the
 * detail from the constructor, the saved state or the fragment arguments. It then looks up the
 * matching campground when the detail has a CampgroundID. OnCreateView fills the layout from both,
 * preferring campground data and falling back to fields on the detail. The view button raises
 * OnViewCampground with the campground ID and closes the dialog, and it is shown only when the
 * lookup found a campground.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Rewards
{
	using Campground = Renvedor.Mobile.Models.Campground;

	/// <summary>
	/// Dialog whose content depends on OnCreate running before OnCreateView, since _cCampground is
	/// loaded there.
	/// </summary>
	public class ReservationDetailDialog : RenvedorDialog
	{
		/// <summary>
		/// Starts with an empty delegate, so raising the event needs no null check when nobody has
		/// subscribed.
		/// </summary>
		public event EventHandler<ViewCampgroundEventArgs> OnViewCampground = delegate{};
		protected ReservationDetail _oObject { get; set; }
		/// <summary>
		/// Stays null when the detail has no CampgroundID or the lookup returns nothing; that hides
		/// the view button and the address and makes the name fall back to the detail's
		/// CampgroundName.
		/// </summary>
		protected Campground _cCampground;

		/// <summary>
		/// Used when the platform recreates the dialog; the detail then has to come from saved
		/// state or Arguments.
		/// </summary>
		public ReservationDetailDialog () : base(){}
		
		public ReservationDetailDialog (ReservationDetail oObject){
			this._oObject = oObject;
		}
		
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			// Stored under the same key that OnCreate reads back, so the detail survives
			// recreation.
			string sObject = SerializationHelper.SerializeObject<ReservationDetail>(_oObject);
			bOutState.PutString("ReservationDetail", sObject);
			
			base.OnSaveInstanceState(bOutState);
		}

		public override void OnCreate(Bundle bSavedInstanceState)
		{
			// Saved state takes priority over Arguments, and neither is read when the constructor
			// already supplied a detail.
			if(bSavedInstanceState != null){
				if(_oObject==null){
					string sObject = bSavedInstanceState.GetString("ReservationDetail");
					if(!string.IsNullOrEmpty(sObject)){
						_oObject = SerializationHelper.DeserializeObject<ReservationDetail>(sObject);
					}
				}
			}else if(_oObject==null && Arguments != null){
					string sObject = Arguments.GetString("ReservationDetail");
					if (!string.IsNullOrEmpty (sObject)) {
						_oObject = SerializationHelper.DeserializeObject<ReservationDetail> (sObject);
					}
			}

			// The campground ID is held as a string and parsed with Convert.ToInt32 before the
			// lookup.
			if(_oObject!=null && !string.IsNullOrEmpty(_oObject.CampgroundID)){
				CampgroundsBLL cBLL = new CampgroundsBLL(new ContentProfileFactory().Construct());
				_cCampground = cBLL.GetCampground(Convert.ToInt32(_oObject.CampgroundID));
			}
			
			base.OnCreate(bSavedInstanceState);
		}
		
		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{			
			// Must be requested before the dialog's content is shown, which is why it comes first
			// here.
			Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			View vView = iInflater.Inflate(Resource.Layout.RewardReservationDetailFragment, vgContainer, true);
			
			// Without a detail, the inflated layout is returned with nothing filled in.
			if(_oObject!=null){
				
				AnalyticsScreenName = "VKR History Reservation Details Screen";
				AnalyticsDescription = _oObject.ExternalRef;
				
				Button btnBack = vView.FindViewById<Button>(Resource.Id.btnRewardReservationDetailClose);
				if(btnBack!=null){
					btnBack.Click += (a, c) => {
						Dialog.Dismiss();
					};
				}

				Button btnView = vView.FindViewById<Button>(Resource.Id.btnRewardReservationDetailView);
				if(btnView!=null){
					// The click handler is attached only when a campground was found; otherwise
					// the button is removed from the layout.
					if(_cCampground!=null){
						btnView.Click+= (a,c)=>{
							OnViewCampground(this,new ViewCampgroundEventArgs{
								CampgroundID = Convert.ToInt32(_oObject.CampgroundID)
							});
							Dialog.Dismiss();
						};
						btnView.Visibility = ViewStates.Visible;
					}else{
						btnView.Visibility = ViewStates.Gone;
					}
				}

				#region Campground Name
				TextView tvName= (TextView)vView.FindViewById(Resource.Id.tvRewardReservationDetailName);
				if(tvName!=null){
					if(_cCampground!=null){
						tvName.Text = _cCampground.Name;

					}else{
						tvName.Text = _oObject.CampgroundName;
					}
				}
				#endregion
				
				#region Address
				TextView tvAddress = (TextView)vView.FindViewById(Resource.Id.tvRewardReservationDetailAddress);
				if(tvAddress!=null){
					if(_cCampground!=null){
						tvAddress.Visibility = ViewStates.Visible;
						StringBuilder sbAddress = new StringBuilder();
						// With Address2 empty this gives three lines: street, then "City, State
						// PostalCode", then country.
						sbAddress.Append(_cCampground.Address + "\n");
						if(!string.IsNullOrEmpty(_cCampground.Address2)){
							sbAddress.Append(_cCampground.Address2 + "\n");
						}
						sbAddress.Append(_cCampground.City + ", " + _cCampground.StateProvinceCode + " " + _cCampground.PostalCode + "\n");
						sbAddress.Append(_cCampground.Country);
						tvAddress.Text = sbAddress.ToString();
					}else{
						tvAddress.Visibility = ViewStates.Gone;
					}
				}
				#endregion
				
				#region Stay Dates
				TextView tvDate = (TextView) vView.FindViewById(Resource.Id.tvRewardReservationDetailDate);
				if(tvDate!=null){
					StringBuilder sbDate = new StringBuilder();
					// Example: Nights 1 gives "Dates - 1 Night" and Nights 3 gives "Dates - 3
					// Nights"; the tags are rendered as bold by Html.FromHtml.
					sbDate.Append("<b>Dates - " + _oObject.Nights + " Night" + ((_oObject.Nights>1)? "s":"") + "</b><br />");
					sbDate.Append(_oObject.ArrivalDate.ToShortDateString() + " - " + _oObject.DepartDate.ToShortDateString() + "<br /><br />");
					sbDate.Append("<b>" + _oObject.PointsEarned + " Points Earned</b>");
					tvDate.TextFormatted = Html.FromHtml(sbDate.ToString());
				}
				#endregion
				
				#region Party
				TextView tvParty = (TextView) vView.FindViewById(Resource.Id.tvRewardReservationDetailParty);
				if(tvParty!=null){
					StringBuilder sbParty = new StringBuilder();
					sbParty.Append("<b>Party</b><br />");
					// Children appear only when above zero, so 2 adults and 0 children gives "2
					// Adults", and 2 adults and 1 child gives "2 Adults, 1 Kids".
					sbParty.Append(_oObject.Adults + " Adults" + ((_oObject.Children>0)?", " + _oObject.Children + " Kids":""));
					tvParty.TextFormatted = Html.FromHtml(sbParty.ToString());
				}
				#endregion
				
			}

			return vView;
		}

		public override void OnResume(){
			Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);//Make divalog non-fullscreen
			
			base.OnResume ();
		}
		
		protected override void Dispose(bool disposing){
			
			base.Dispose (disposing);
		}

	}

	/// <summary>
	/// Carries the ID of the campground chosen in the dialog to OnViewCampground handlers.
	/// </summary>
	public class ViewCampgroundEventArgs : EventArgs
	{
		public int CampgroundID;
	}
}
