/*
 * Shows a dialog that checks for newer content and applies it on a background thread. OnCreateView
 * inflates the layout, wires the cancel button and starts that thread. The thread compares the
 * server revision from ContentBLL with the stored content profile's revision. A newer revision
 * runs the update, then refreshes notifications when campgrounds changed, and ends in
 * DataUpdateCompleted, which dismisses the dialog and raises EndUpdate. UI changes from the thread
 * go through RunOnUiThread and are guarded against a missing Activity or views.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Android.Util;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Services;

namespace Renvedor.Mobile.AL.Data
{
	public class DataUpdateDialog : RenvedorDialog
	{
		private ProgressBar _pbProgressBar;
		private TextView _tvUpdate;
		private TextView _tvError;
		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check when nobody has
		/// subscribed.
		/// </summary>
		public event EventHandler<UpdatingEventArgs> EndUpdate = delegate { };

		public override void OnSaveInstanceState(Bundle bOutState)
		{
			base.OnSaveInstanceState(bOutState);
		}

		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);

		}

		public override void OnStart()
		{
			if (Dialog != null)
			{
				// Dialog is null when the fragment is not shown as a dialog, so the title is
				// skipped then.
				Dialog.SetTitle(Resource.String.data_update_title);
			}

			base.OnStart();
		}

		public override Dialog OnCreateDialog(Bundle bSavedInstanceState)
		{
			return base.OnCreateDialog(bSavedInstanceState);
		}

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			var view = iInflater.Inflate(Resource.Layout.fragment_data_update, vgContainer, true);
			Mobile.Models.IDeviceProfileFactory profileFactory = new DeviceProfileFactory();
			profileFactory.Construct();

			var btnCancel = view.FindViewById<Button>(Resource.Id.btnCancel);
			// Cancel finishes through DataUpdateCompleted, raising EndUpdate, but leaves the
			// background thread running.
			btnCancel.Click += (sender, e) =>
			{
				DataUpdateCompleted();
				Dialog.Dismiss();
			};

			_pbProgressBar = (ProgressBar)view.FindViewById(Resource.Id.pbFragmentDataUpdateBar);
			_tvUpdate = view.FindViewById<TextView>(Resource.Id.tvDataUpdate);
			_tvError = view.FindViewById<TextView>(Resource.Id.tvDataUpdateError);

			AnalyticsScreenName = "Data Update Dialog";

			try
			{
				var objCallback = new System.Threading.ThreadStart(() =>
				{
					if (Activity != null)
					{
						Activity.RunOnUiThread(() =>
						{
							if (_pbProgressBar != null)
							{
								_pbProgressBar.Visibility = ViewStates.Visible;
							}
						});
					}

					//Check Preferences
					UserPreference mpPreference = new UserPreference();
					ContentProfileFactory contentProfileFactory = new ContentProfileFactory();
					ContentProfile cpCurrentProfile = contentProfileFactory.Construct(); ;
					// The newly built profile is saved to preferences first, and its Revision is
					// the local value compared below.
					Renvedor.AndroidApp.App.Current.Preferences.UpdateContentProfile(cpCurrentProfile);

					try
					{
						ContentBLL contentBLL = new ContentBLL(new DeviceProfileFactory(), new ContentProfileFactory());
						NotificationBLL notificationBLL = new NotificationBLL(new DeviceProfileFactory(), new ContentProfileFactory());
						long lRevision = contentBLL.GetCurrentRevision();

						// A server revision of 0 skips both branches, as does a local revision
						// newer than the server's; the progress bar then stays visible.
						if (lRevision != 0)
						{

							// Equal revisions mean the data is current, so the bar is hidden and
							// the finished message is shown.
							if (cpCurrentProfile.Revision == lRevision)
							{
								if (Activity != null)
								{
									Activity.RunOnUiThread(() =>
									{
										if (_pbProgressBar != null)
										{
											_pbProgressBar.Visibility = ViewStates.Gone;
											_tvUpdate.Text = GetString(Resource.String.data_update_finished);
											_tvUpdate.Visibility = ViewStates.Visible;
										}
									});
								}
							}
							else if (lRevision > cpCurrentProfile.Revision)
							{
								//Do Update
								Mobile.Models.IContentUpdaterFactory updaterFactory = new ContentUpdaterFactory(Android.App.Application.Context);
								ContentUpdateResults curResults = contentBLL.UpdateContent(updaterFactory, true);
								// Notifications are refreshed only when the update reports changed
								// content and at least one updated campground.
								if ((curResults != null) && (curResults.ContentUpdated) && (curResults.CampgroundsUpdated != null) && (curResults.CampgroundsUpdated.Count > 0))
								{
									notificationBLL.UpdateNotifications(new NotificationUpdaterFactory(Android.App.Application.Context, curResults));
								}

								if (Activity != null)
								{
									Activity.RunOnUiThread(() =>
									{
										if (_pbProgressBar != null)
										{
											_pbProgressBar.Visibility = ViewStates.Gone;
										}
									});
								}
								DataUpdateCompleted();

							}

						}
					}
					catch (Exception exError)
					{
						// Any failure in the check or update hides the progress bar and status
						// text and shows the error text, and the dialog stays open.
						if (Activity != null)
						{
							Activity.RunOnUiThread(() =>
							{
								if ((_pbProgressBar != null) && (_tvUpdate != null) && (_tvError != null))
								{
									_pbProgressBar.Visibility = ViewStates.Gone;
									_tvUpdate.Visibility = ViewStates.Gone;
									_tvError.Visibility = ViewStates.Visible;
								}
							});
						}
					}
					return;

				});
				// The work runs off the UI thread, so OnCreateView returns the view at once while
				// the update continues.
				var doUpdate = new System.Threading.Thread(objCallback);
				doUpdate.Start();
			}
			catch (Exception exError)
			{
			}


			return view;
		}

		/// <summary>
		/// Used by both the cancel button and a successful update, and always reports the fixed
		/// message "Content Updated".
		/// </summary>
		private void DataUpdateCompleted()
		{
			Dialog.Dismiss();
			EndUpdate(this, new UpdatingEventArgs() { Message = "Content Updated" });
		}

		/// <summary>
		/// Width and height of -2 are the wrap-content value, which sizes the dialog window to its
		/// content.
		/// </summary>
		public override void OnResume()
		{
			//https://stackoverflow.com/questions/49141548/dialogfragment-with-title-and-control-buttons
			Dialog.Window.SetLayout(-2, -2);
			base.OnResume();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
