/*
 * Collects the user's first-run choices from four checkboxes and saves them into the stored user
 * preferences when Done is tapped. OnCreate builds a content profile, stores it through the app
 * preferences, and then loads the current UserPreference. The Done click handler changes that
 * object and saves it with Update. A checkbox changes its own fields only when its view is found,
 * so a missing checkbox leaves the loaded values unchanged. After saving, the device's connection
 * state picks the next screen: WizardVKR when connected, otherwise MainActivity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using System;
using Renvedor.Mobile.Models;
using static Renvedor.Mobile.Models.PreferencesBLL;
using Renvedor.Mobile.AL.Factories;
using Firebase.Messaging;
using System.Linq;

namespace Renvedor.AndroidApp
{
	[Activity (Label = "", Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash", NoHistory = true)]		
	class WizardPreferences : Renvedor.Mobile.AL.ActivityBase
	{
        /// <summary>
        /// Built in OnCreate and passed to UpdateContentProfile before the user preferences are
        /// read.
        /// </summary>
        ContentProfile _cpfProfile;
        /// <summary>
        /// Loaded once in OnCreate; the Done handler changes this same instance and saves it.
        /// </summary>
        UserPreference _upPreference;
        
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
            this.AnalyticsScreenName = "Wizard Preferences";

			// Window features must be requested before SetContentView adds content, so these calls
			// come first.
			RequestWindowFeature (WindowFeatures.NoTitle);
			Window.SetFlags (WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            // The content profile is stored before GetUserPreferences is called, so the read
            // happens after that update.
            _cpfProfile = new ContentProfileFactory().Construct();
            App.Current.Preferences.UpdateContentProfile(_cpfProfile);
            _upPreference = App.Current.Preferences.GetUserPreferences();

			SetContentView (Resource.Layout.WizardPreferences);
            CheckBox chkUseWiFi = FindViewById<CheckBox>(Resource.Id.chkUseWiFi);
            CheckBox chkPushNotifications = FindViewById<CheckBox>(Resource.Id.chkPushNotifications);
            CheckBox chkEmergencyAlerts = FindViewById<CheckBox>(Resource.Id.chkEmergencyAlerts);
            CheckBox chkCampNotifications = FindViewById<CheckBox>(Resource.Id.chkCampNotifications);
            Button btnDone = FindViewById<Button>(Resource.Id.btnDone);

            // The handler is attached only when the button exists in the layout; without it the
            // screen has no way forward.
            if (btnDone != null)
            {
                btnDone.Click += ((sender, e) =>
                {   
                    if (chkUseWiFi != null)
                    {
                        // Checked gives WifiOnly; unchecked gives Any.
                        if (chkUseWiFi.Checked)
                        {
                            _upPreference.DataUsageSettings = DataUsageSettingTypes.WifiOnly;
                        }
                        else
                        {
                            _upPreference.DataUsageSettings = DataUsageSettingTypes.Any;
                        }
                    }

                    if (chkPushNotifications != null)
                    {
                        if (chkPushNotifications.Checked)
                        {
                            _upPreference.PushNotifications = true;
                            // PushNotificationIDSent is reset to false in both branches.
                            _upPreference.PushNotificationIDSent = false;
                        }
                        else
                        {
                            _upPreference.PushNotifications = false;
                            _upPreference.PushNotificationIDSent = false;
                            // Any exception from the topic unsubscribe is caught here, so the save
                            // and navigation below still run.
                            try
                            {
                                // ---unsubscribe from a topic---
                                FirebaseMessaging.Instance.UnsubscribeFromTopic("all-android");
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                    }

                    if (chkEmergencyAlerts != null)
                    {
                        if (chkEmergencyAlerts.Checked)
                        {
                            _upPreference.VkrUpcomingAlertNotifications = true;
                        }
                        else
                        {
                            _upPreference.VkrUpcomingAlertNotifications = false;
                        }
                    }

                    if (chkCampNotifications != null)
                    {
                        // When checked, only event and hot-deal notifications are turned on;
                        // activity, attraction and amenity notifications are false in both
                        // branches.
                        if (chkCampNotifications.Checked)
                        {
                            _upPreference.EventNotifications = true;
                            _upPreference.ActivityNotifications = false;
                            _upPreference.AttractionNotifications = false;
                            _upPreference.HotDealNotifications = true;
                            _upPreference.AmenityNotifications = false;
                        }
                        else
                        {
                            _upPreference.EventNotifications = false;
                            _upPreference.ActivityNotifications = false;
                            _upPreference.AttractionNotifications = false;
                            _upPreference.HotDealNotifications = false;
                            _upPreference.AmenityNotifications = false;
                        }
                    }

                    // No checkbox controls these two flags, so every tap of Done sets them to
                    // false.
                    _upPreference.DataUsageOnRoaming = false;
                    _upPreference.UseSDCard = false;
                    
                    // The preferences are saved before the next activity starts.
                    App.Current.Preferences.Update<UserPreference>(_upPreference);
                    // check to see if vkr available
                    // goto wizard vkr
                    DeviceProfile deviceProfile = new DeviceProfileFactory().Construct();
                    // With a connection the flow goes on to WizardVKR; otherwise it goes straight
                    // to the main screen.
                    if(deviceProfile.HasConnection)
                    {
                        Intent nextActivity = new Intent(this, typeof(WizardVKR));
                        StartActivity(nextActivity);   
                    }
                    else
                    {
                        Intent nextActivity = new Intent(this, typeof(MainActivity));
                        // MainActivity receives LoadType set to "HOME" as an extra.
                        nextActivity.PutExtra("LoadType", "HOME"); 
                        StartActivity(nextActivity);             
                    }
                    

                });
            }
		}
        
        protected override void FinishedInitializing()
        {
        }
	}
}
