using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.AL.Notifications
{
	public class NotificationDialog : RenvedorDialog
	{
		#region Constructors
		public NotificationDialog ()
			: base ()
		{
		}

		public NotificationDialog (Notification ciItem)
			: base ()
		{
			// Assign properties
			this._nItem = ciItem;
		}
		#endregion

		#region Events
		public event EventHandler<NotificationButtonEventArgs> OnNotificationButtonClicked = delegate { };
		#endregion

		#region Protected Properties
		protected Notification _nItem
		{
			get;
			set;
		}
		#endregion

		#region System Overrides
		/// <summary>
		/// Occurs when the instance state is saved
		/// </summary>
		/// <param name="bOutState">State to save</param>
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			// Notification
			string sObject = SerializationHelper.SerializeObject<Notification> (_nItem);
			bOutState.PutString("Notification", sObject);

			// Call base methods
			base.OnSaveInstanceState(bOutState);
		}

		/// <summary>
		/// Occurs when the dialog is created
		/// </summary>
		/// <param name="bSavedInstanceState">Saved state bundle</param>
		public override void OnCreate(Bundle bSavedInstanceState)
		{
			// Verify we've got a bundle and missing properties
			if (bSavedInstanceState != null && _nItem == null)
			{
				// We have saved state information
				string sValue = bSavedInstanceState.GetString("Notification");

				// Verify we have a value
				if (!string.IsNullOrEmpty(sValue))
				{
					// Deserialize
					this._nItem = SerializationHelper.DeserializeObject<Notification>(sValue);
				}

			}

			if (_nItem != null)
			{
				// Assign analytics dialog
				AnalyticsScreenName = "Notification " + this._nItem.Title;
			}

			// Call base methods
			base.OnCreate(bSavedInstanceState);
		}

		/// <summary>
		/// Occurs when the dialog's view is created
		/// </summary>
		/// <returns>The create view.</returns>
		/// <param name="iInflater">Layout inflater</param>
		/// <param name="vgContainer">View group container</param>
		/// <param name="bSavedInstanceState">Saved state bundle</param>
		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			// Remove title bar
			this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

			// Compose view
			View vView = iInflater.Inflate(Resource.Layout.NotificationDialog, vgContainer, true);

			if (_nItem != null)
			{
				// Update title label
				TextView tvTitle = (TextView)vView.FindViewById(Resource.Id.notification_header_name);

				if (tvTitle != null)
					tvTitle.Text = _nItem.Title;

				// Update message label
				TextView tvMessage = (TextView)vView.FindViewById(Resource.Id.notification_header_message);

				if(tvMessage != null && !string.IsNullOrEmpty(_nItem.Message))
				{
					tvMessage.Text = _nItem.Message;
				}

				// Cancel button
				Button btnCancel = (Button)vView.FindViewById(Resource.Id.notification_cancelbtn);

				if (btnCancel != null)
				{
					// Tap event
					btnCancel.Click += (a, c) => 
					{
						// Dismiss 
						this.Dialog.Dismiss();
					};
				}

				// Continue button
				Button btnContinue = (Button)vView.FindViewById(Resource.Id.notification_continuebtn);

				if (btnContinue != null)
				{
                    if(_nItem.CampgroundID == 0 || _nItem.UpdateType == Notification.UpdateTypes.Push)
                         btnContinue.Visibility = ViewStates.Gone;
                    else
                    {
                        btnContinue.Visibility = ViewStates.Visible;
                       
                        // Tap event
                        btnContinue.Click += (a, c) =>
                        {
                            // Raise event
                            this.OnNotificationButtonClicked(this, new NotificationButtonEventArgs()
                            {
								CampgroundID = _nItem.CampgroundID,
                                UpdateType = _nItem.UpdateType
                            });

                            // Dismiss 
                            this.Dialog.Dismiss();
                        };
                    }
				}
				AnalyticsScreenName = "Notification Dialog";
			}

			return vView;
		}

		/// <summary>
		/// Occurs when the dialog resumes
		/// </summary>
		public override void OnResume()
		{
			// Set dialog size
			Dialog.Window.SetLayout(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

			// Call base method
			base.OnResume();
		}
			
		/// <summary>
		/// Dispose the specified disposing.
		/// </summary>
		/// <param name="disposing">Whether or not we're disposing</param>
		protected override void Dispose(bool disposing)
		{
			// Call base method
			base.Dispose(disposing);
		}
		#endregion
	}

    public class NotificationButtonEventArgs : EventArgs
    {
        public int CampgroundID;
        public Notification.UpdateTypes UpdateType;
    }



}
