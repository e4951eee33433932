/*
 * Shows the user's preferences and saves each change as soon as a control changes. OnCreate builds
 * the content profile, and OnCreateView loads the preferences through GetPreferences, seeding
 * defaults on first run. It fills the checkboxes and the units spinner, then attaches handlers
 * that mutate the shared preference object and persist it. The push-notification checkbox also
 * subscribes to or unsubscribes from a Firebase topic and, when connected, registers or
 * unregisters the device with the server. The update button opens DataUpdateDialog, whose
 * EndUpdate event refreshes the last-update label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Firebase.Messaging;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Data;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Services;
using Renvedor.Mobile.Models;

namespace Renvedor.AndroidApp
{
	public class SettingsPreferencesFragment : FragmentBase
	{
		/// <summary>
		/// The object that GetPreferences fills and returns; the handlers mutate it through the
		/// local upPreference, and UpdatePreferences saves it.
		/// </summary>
		private UserPreference _upPreference;
		/// <summary>
		/// Built in OnCreate and rebuilt after a data update; it drives the first-run check, the
		/// last-update label and NotificationBLL.
		/// </summary>
		private ContentProfile _cpfProfile;
		/// <summary>
		/// Kept as a field so the EndUpdate handler can rewrite it after the view is built.
		/// </summary>
		private TextView _txtLastUpdate;

		/// <summary>
		/// Android calls OnCreate before OnCreateView, so the profile already exists when
		/// GetPreferences reads it.
		/// </summary>
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			//get preferences objects
			_upPreference = new UserPreference ();
            _cpfProfile = new ContentProfileFactory().Construct();
            App.Current.Preferences.UpdateContentProfile(_cpfProfile);
		}

		public override void OnResume()
		{
			base.OnResume ();

            //update title on orientation change
            Activity.SetTitle(Resource.String.settings_title);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View vView = inflater.Inflate (Resource.Layout.SettingsPreferencesFragment, container, false);

			AnalyticsScreenName = "Preferences Screen";

			//cache control objects
			UserPreference upPreference = GetPreferences ();
			CheckBox chkUseSD = vView.FindViewById<CheckBox> (Resource.Id.settings_savetosd_checkbox);
			CheckBox chkUseWiFi = vView.FindViewById<CheckBox> (Resource.Id.settings_wifi_checkbox);
			CheckBox chkRoaming = vView.FindViewById<CheckBox> (Resource.Id.settings_dataroaming_checkbox);
			CheckBox chkPushNotifications = vView.FindViewById<CheckBox> (Resource.Id.settings_pushnotification_checkbox);
			CheckBox chkEmergencyAlerts = vView.FindViewById<CheckBox> (Resource.Id.settings_emergencyAlerts);
			CheckBox chkEvents = vView.FindViewById<CheckBox> (Resource.Id.settings_events);
			CheckBox chkHotDeals = vView.FindViewById<CheckBox> (Resource.Id.settings_hotDeals);
			Spinner spinUnits = vView.FindViewById<Spinner> (Resource.Id.Units_spinner);
			Button bttnUpdate = vView.FindViewById<Button> (Resource.Id.settings_data_update_button);
			_txtLastUpdate = vView.FindViewById<TextView> (Resource.Id.settings_data_update_last);

			//load values
			chkUseSD.Checked = upPreference.UseSDCard;
			// Only WifiOnly checks the box; any other setting leaves it unchecked.
			if (upPreference.DataUsageSettings == PreferencesBLL.DataUsageSettingTypes.WifiOnly) {
				chkUseWiFi.Checked = true;
			} else {
				chkUseWiFi.Checked = false;
			}

			//load units dropdown
			List<string> lListArray = new List<string> (this.Resources.GetStringArray (Resource.Array.units_array));
			// The spinner item is found by its label in units_array; IndexOf gives -1 if the label
			// is missing, and a Unit value that is neither Metric nor English leaves the default
			// selection.
			if (upPreference.Unit == UserPreference.Units.Metric) {
				spinUnits.SetSelection(lListArray.IndexOf("Metric"));
			} else if (upPreference.Unit == UserPreference.Units.English) {
				spinUnits.SetSelection(lListArray.IndexOf("US/English"));
			}

			chkPushNotifications.Checked = upPreference.PushNotifications;
			chkEmergencyAlerts.Checked = upPreference.VkrUpcomingAlertNotifications;
			chkEvents.Checked = upPreference.EventNotifications;
            chkHotDeals.Checked = upPreference.HotDealNotifications;
			chkRoaming.Checked = upPreference.DataUsageOnRoaming;

			//set the data update button click event to launch the data downloader
            if (bttnUpdate != null)
            {
                // Each click creates a new update dialog and hooks EndUpdate before showing it.
                bttnUpdate.Click += delegate
                {
                    FragmentTransaction fTransaction = this.FragmentManager.BeginTransaction();
                    DataUpdateDialog oDialog = new DataUpdateDialog();
                    Bundle bArgs = new Bundle();
                    oDialog.Arguments = bArgs;
                    oDialog.EndUpdate += oDialog_EndUpdate;
                    oDialog.Show(fTransaction, "DataUpdateDialog");
                };
            }

			//spin unit change event
			spinUnits.ItemSelected += (a, b) => {

						//if metric write it to file as so.
						if (spinUnits.SelectedItem.ToString() == "Metric")
						{
							// Any item text other than "Metric", including "US/English", is saved
							// as English.
							upPreference.Unit = UserPreference.Units.Metric;
						}
						else
						{
							upPreference.Unit = UserPreference.Units.English;
						}
						UpdatePreferences();
			};

			//save to SD card checkbox change event
			chkUseSD.CheckedChange += (a, b) => {
						// Like the other checkbox handlers, this copies the new state into the
						// shared object and saves it immediately.
						upPreference.UseSDCard = chkUseSD.Checked;
						UpdatePreferences();
			};

			//use wifi checkbox change event
			chkUseWiFi.CheckedChange += (a, b) => {
				if (chkUseWiFi.Checked) {
					upPreference.DataUsageSettings = PreferencesBLL.DataUsageSettingTypes.WifiOnly;
				} else {
					upPreference.DataUsageSettings = PreferencesBLL.DataUsageSettingTypes.Any;
				}
				UpdatePreferences ();
			};

			//push notifications checkbox change event
			chkPushNotifications.CheckedChange += (a, b) => {
				// The choice is saved first, so it is kept even if the topic change or the server
				// call below fails.
				upPreference.PushNotifications = chkPushNotifications.Checked;
				UpdatePreferences();
				if (chkPushNotifications.Checked)
				{
					try
					{
						FirebaseMessaging.Instance.SubscribeToTopic ("all-android");
					}
					catch (Exception)
					{
						//looks like subscribe/unsubscribe can quietly throw an exception, so it is caught
					}
					//send Push Notification ID to server
					try
					{
                        // The server is contacted only when the device has a connection;
                        // PushNotificationIDSent is set and saved only after RegisterDevice
                        // returns.
                        DeviceProfile dvpDeviceProfile = new DeviceProfileFactory().Construct();
                        if (dvpDeviceProfile.HasConnection)
						{
							NotificationBLL nblNotificationBLL;
                            nblNotificationBLL = new NotificationBLL(dvpDeviceProfile, _cpfProfile);
                            nblNotificationBLL.RegisterDevice (upPreference.PushNotificationID, "ANDROID");
							upPreference.PushNotificationIDSent = true;
							App.Current.Preferences.Update<UserPreference>(upPreference);
						}
					}
					catch (Exception)
					{
						//do nothing this happens from the parent if the connection fails
					}
				}
				else
				{
					try
					{
						FirebaseMessaging.Instance.UnsubscribeFromTopic ("all-android");

					}
					catch (Exception)
					{
						//looks like subscribe/unsubscribe can quietly throw an exception, so it is caught
					}
					//send Push Notification ID to server
					try
					{
                        DeviceProfile dvpDeviceProfile = new DeviceProfileFactory().Construct();
                        if (dvpDeviceProfile.HasConnection)
						{
							NotificationBLL nblNotificationBLL;
                            nblNotificationBLL = new NotificationBLL(dvpDeviceProfile, _cpfProfile);

                            // Same as the register path, but it unregisters the stored push
                            // notification ID.
                            nblNotificationBLL.UnRegisterDevice (upPreference.PushNotificationID, "ANDROID");
							upPreference.PushNotificationIDSent = true;
							App.Current.Preferences.Update<UserPreference> (upPreference);
						}
					}
					catch (Exception)
					{
						//do nothing this happens from the parent if the connection fails
					}
				}
			};

			//emergency alerts checkbox change event
			chkEmergencyAlerts.CheckedChange += (a, b) => {
						upPreference.VkrUpcomingAlertNotifications = chkEmergencyAlerts.Checked;
						UpdatePreferences();
			};

			//data roaming checkbox change event
			chkRoaming.CheckedChange += (a, b) => {
						upPreference.DataUsageOnRoaming = chkRoaming.Checked;
						UpdatePreferences();
			};

			chkEvents.CheckedChange += (a, b) => {
						upPreference.EventNotifications = chkEvents.Checked;
						UpdatePreferences ();
			};

            chkHotDeals.CheckedChange += (a, b) =>
            {
                upPreference.HotDealNotifications = chkHotDeals.Checked;
                UpdatePreferences();
            };

			//show date and revision of the last data update
			_txtLastUpdate.Text = GetString (Resource.String.settings_data_update_last) + " " + _cpfProfile.DateLastUpdated.ToShortDateString () + " (" + _cpfProfile.Revision + ")";

			return vView;
		}

		private void oDialog_EndUpdate(object sender, UpdatingEventArgs e)
		{
            // The profile is rebuilt because the data update changed it; the label is written on
            // the UI thread, and only while the fragment is still attached to an activity.
            _cpfProfile = new ContentProfileFactory().Construct();
            if (this.Activity != null)
			{
				this.Activity.RunOnUiThread (() => {
					_txtLastUpdate.Text = GetString (Resource.String.settings_data_update_last) + " " + _cpfProfile.DateLastUpdated.ToShortDateString () + " (" + _cpfProfile.Revision + ")";
				});
			}
		}

		/// <summary>
		/// Saves the field, which is the object every handler changes.
		/// </summary>
		private void UpdatePreferences()
		{
			App.Current.Preferences.Update<UserPreference> (this._upPreference);
		}

		/// <summary>
		/// When preferences are unavailable, it seeds defaults through FirstRun: ID 1, no SD card,
		/// and WiFi only. After refreshing the profile, it loads the stored record if preferences
		/// are available; otherwise the seeded defaults are returned.
		/// </summary>
		private UserPreference GetPreferences()
		{
			//ensure that they exist in db
            if (!_cpfProfile.IsPreferencesAvailable)
            {
                _upPreference.ID = 1;
                _upPreference.UseSDCard = false;
                _upPreference.DataUsageSettings = PreferencesBLL.DataUsageSettingTypes.WifiOnly;
                App.Current.Preferences.FirstRun(_upPreference);
            }
            App.Current.Preferences.UpdateContentProfile(new ContentProfileFactory());
            if (_cpfProfile.IsPreferencesAvailable)
            {  
                _upPreference = App.Current.Preferences.GetUserPreferences();
            }
            return _upPreference;
		}
	}
}
