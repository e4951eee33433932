/*
 * A launcher activity that decides where the app starts. When it is opened from a tapped push
 * notification whose extras carry a title, it may store that notification in preferences and then
 * hand off to Splash with LoadType "NOTIFY". Otherwise, if all five location, storage and
 * phone-state permissions are already granted, it goes straight to Splash with LoadType "HOME". If
 * any is missing, it shows a full-screen permission layout whose start button requests them.
 * OnRequestPermissionsResult then either continues to Splash or closes the task and ends the
 * process.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Renvedor.Mobile.Models;
using Notification = Renvedor.Mobile.Models.Notification;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// MainLauncher makes this the entry point; the splash theme shows while it starts and is
    /// replaced by the app theme in OnCreate.
    /// </summary>
    [Activity(Label = "RENVEDOR", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash")]
    public class AppPermissions : AppCompatActivity
    {
        TextView _tvInfo;

        /// <summary>
        /// Called after the RequestPermissions call in the start button handler; iRequestCode is
        /// not checked. Any single denied entry sets isGranted to false, but an empty aGrantResults
        /// leaves it true and continues to Splash.
        /// </summary>
        public override void OnRequestPermissionsResult(int iRequestCode, string[] aPermissions, Permission[] aGrantResults)
        {
            bool isGranted = true;
            foreach (Permission iGrantResult in aGrantResults)
            {
                if (iGrantResult != Permission.Granted)
                {
                    isGranted = false;
                }
            }

            if(isGranted)
            {
                var refreshIntent = new Intent(this, typeof(Splash));
                refreshIntent.PutExtra("LoadType", "HOME");
                this.StartActivity(refreshIntent);
            }
            else
            {
                // FinishAffinity closes every activity in this task, then Exit(0) ends the
                // process, so denying any permission quits the app.
                this.FinishAffinity();
                Java.Lang.JavaSystem.Exit(0);
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is switched before base.OnCreate so the activity's real theme is in place
            // when its views are built.
            SetTheme(Resource.Style.AppTheme);
            base.OnCreate(savedInstanceState);


            // Extras are only read for three keys; any other key in the bundle is ignored.
            var extras = Intent.Extras;
            if (extras != null)
            {
                Notification oNotification = new Notification();
                foreach (var key in extras.KeySet())
                {
                    switch (key)
                    {
                        case "title":
                            oNotification.Title = extras.GetString(key);
                            break;
                        case "body":
                            oNotification.Message = extras.GetString(key);
                            break;
                        case "deep-link":
                            oNotification.DeepLink = extras.GetString(key);
                            break;
                    }
                }

                // A notification with no title is not stored and falls through to the permission
                // check below.
                if (!string.IsNullOrWhiteSpace(oNotification.Title))
                {
                    // Any exception from building the profile or storing the notification is
                    // swallowed, and the code continues to the permission path instead of
                    // crashing.
                    try
                    {
                        ContentProfile oContentProfile = new Renvedor.Mobile.AL.Factories.ContentProfileFactory().Construct();
                        // The notification is saved only when preferences are available, but
                        // Splash is opened with "NOTIFY" either way.
                        if (oContentProfile.IsPreferencesAvailable)
                        {
                            PreferencesBLL oPreferences = new PreferencesBLL(oContentProfile);

                            oNotification.NotificationType = Notification.NotificationTypes.Push;
                            // Each stored push gets a new GUID as its AlertID and starts with
                            // status New.
                            oNotification.AlertID = System.Guid.NewGuid().ToString();
                            oNotification.NotificationType = Notification.NotificationTypes.Push;
                            oNotification.DateAdded = System.DateTime.Now;
                            oNotification.Status = Notification.StatusTypes.New;
                            oNotification.UpdateType = Notification.UpdateTypes.Push;

                            oPreferences.AddNotification(oNotification);
                        }

                        var intent = new Intent(this, typeof(Splash));
                        // NewTask with ClearTask makes Splash the root of a cleared task, and
                        // NoHistory keeps it off the back stack; together with FinishAffinity and
                        // the zero transition, nothing of this activity stays visible.
                        intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.NoAnimation);
                        intent.PutExtra("LoadType", "NOTIFY");       // Making Link To Notification Menu Item
                        this.OverridePendingTransition(0, 0);
                        this.FinishAffinity();
                        this.StartActivity(intent);
                        // Returning here skips the permission screen entirely.
                        return;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            //if necessary permissions are already granted run an intent
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted
                    && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted
                    && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted
                    && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted
                    && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadPhoneState) == Permission.Granted)
            {
                // All five permissions are already held, so no UI is shown and Splash opens as the
                // root of a cleared task.
                var refreshIntent = new Intent(this, typeof(Splash));
                refreshIntent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.NoAnimation);
                refreshIntent.PutExtra("LoadType", "HOME");
                this.OverridePendingTransition(0, 0);
                this.FinishAffinity();
                this.StartActivity(refreshIntent);
                return;
            }

            // Full-screen is set before SetContentView so the permission layout is drawn without
            // the status bar.
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            SetContentView(Resource.Layout.AppPermissions);

            _tvInfo = FindViewById<TextView>(Resource.Id.tvInfo);
            Button btnStart = FindViewById<Button>(Resource.Id.btnStart);

            if (btnStart != null)
            {
                btnStart.Click += delegate
                {
                    // Permissions are checked again at click time rather than reusing the OnCreate
                    // result.
                    if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted
                            || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted
                            || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted
                            || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted
                            || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadPhoneState) != Permission.Granted)
                    {
                        // All five permissions are requested together, including ones already
                        // granted; the answer arrives in OnRequestPermissionsResult.
                        ActivityCompat.RequestPermissions(this,
                                new string[] {
                                Android.Manifest.Permission.AccessCoarseLocation,
                                Android.Manifest.Permission.AccessFineLocation,
                                Android.Manifest.Permission.WriteExternalStorage,
                                Android.Manifest.Permission.ReadExternalStorage,
                                Android.Manifest.Permission.ReadPhoneState
                            }, 123);
                    }
                    else
                    {
                        // Unlike the other routes to Splash, this one sets no task flags and does
                        // not finish this activity.
                        var refreshIntent = new Intent(this, typeof(Splash));
                        refreshIntent.PutExtra("LoadType", "HOME");
                        this.StartActivity(refreshIntent);
                    }

                    // The button is hidden after either branch so a second tap cannot repeat the
                    // request.
                    btnStart.Visibility = Android.Views.ViewStates.Invisible;
                };
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
    }

}
