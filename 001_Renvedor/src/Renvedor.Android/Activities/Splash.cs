/*
 * Shows a full-screen splash while the app initializes, prefetches the hero image and routes the
 * user onward once initialization is done. The route runs from OnResume when the app is already
 * initialized, or from FinishedInitializing otherwise. In both cases it starts location and
 * content updating and checks Google Play Services. It then opens WizardWelcome on first run or
 * MainActivity otherwise, carrying the LoadType extra. While waiting, an InitializedIncremented
 * handler copies the app's current initialization message into the loading text. IsFirstRun
 * creates a default preference record when none exists yet.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;
using UrlImageViewHelper;
using Android.Gms.Common;
using Android.Content;
using Android.Net;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace Renvedor.AndroidApp
{
    [Activity(Label = "RENVEDOR", Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash", NoHistory = true)]
    public class Splash : Renvedor.Mobile.AL.ActivityBase
    {
        /// <summary>
        /// Forwarded to MainActivity as the LoadType extra. It falls back to "HOME" when the
        /// launching intent carries no such extra.
        /// </summary>
        private string _sLoadType;
        /// <summary>
        /// Assigned in OnResume and subscribed to App.Current.InitializedIncremented, so the
        /// loading text follows initialization progress.
        /// </summary>
        protected EventHandler<EventArgs> InitializedIncrementedEventHandler;
        private TextView _tvLoading;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.AnalyticsScreenName = "Splash";

            _sLoadType = this.Intent.GetStringExtra("LoadType") ?? "HOME";

            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            SetContentView(Resource.Layout.Splash);
            _tvLoading = FindViewById<TextView>(Resource.Id.loadingText);

            DeviceProfile dpProfile = new DeviceProfileFactory().Construct();
            // Uses the larger screen dimension so the image covers the screen in either
            // orientation. For example, 1080x1920 gives iMax 1920 and a query of width=1920.
            int iMax = dpProfile.ScreenWidth >= dpProfile.ScreenHeight ? dpProfile.ScreenWidth : dpProfile.ScreenHeight;
            string uri = App.HeroImageBaseUrl + "?quality=60&width=" + iMax;

            // Starts fetching the hero image ahead of time with a two-day cache duration. No view
            // is bound to it here.
            UrlImageViewHelper.UrlImageViewHelper.LoadUrlDrawable(this.ApplicationContext, uri, UrlImageViewHelper.UrlImageViewHelper.CACHE_DURATION_TWO_DAYS);
        }

        protected override void OnResume()
        {
            base.OnResume();

            
            // The callback may arrive on any thread, so the label update is posted with
            // RunOnUiThread. The null check covers a layout without loadingText.
            InitializedIncrementedEventHandler = delegate(object s, EventArgs e)
                {
                        RunOnUiThread(() => 
                        {
                            if(_tvLoading != null)
                                _tvLoading.Text = App.Current.InitializationMessage;
                        });
                };
            App.Current.InitializedIncremented += InitializedIncrementedEventHandler;

            Console.WriteLine("Home.OnResume");
            // If initialization already finished before this resume, navigation happens here.
            // Otherwise FinishedInitializing below runs the same sequence.
            if (App.Current.IsInitialized)
            {
                App.Current.LocationService.StartUpdating();
                App.Current.ContentUpdateService.StartUpdating();
                
                // Check play services first
                CheckGooglePlayServicesAvailability();

                Intent nextActivity;
                if (IsFirstRun())
                {
                    nextActivity = new Intent(this, typeof(WizardWelcome));
                }
                else
                {
                    nextActivity = new Intent(this, typeof(MainActivity));
                    nextActivity.PutExtra("LoadType", _sLoadType);
                }
                // A result code of 0 means Play Services is usable. Any other value blocks
                // navigation and leaves the dialog from CheckGooglePlayServicesAvailability on
                // screen.
                if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this.ApplicationContext) == 0)
                    StartActivity(nextActivity);
            }
        }

        /// <summary>
        /// Duplicates the initialized branch of OnResume, so a change to one path needs the same
        /// change in the other.
        /// </summary>
        protected override void FinishedInitializing()
        {
            App.Current.LocationService.StartUpdating();
                App.Current.ContentUpdateService.StartUpdating();
                
                // Check play services first
                CheckGooglePlayServicesAvailability();

                Intent nextActivity;
                if (IsFirstRun())
                {
                    nextActivity = new Intent(this, typeof(WizardWelcome));
                }
                else
                {
                    nextActivity = new Intent(this, typeof(MainActivity));
                    nextActivity.PutExtra("LoadType", _sLoadType);
                }
                if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this.ApplicationContext) == 0)
                    StartActivity(nextActivity);
        }

        public void CheckGooglePlayServicesAvailability()
        {
            // The status text is posted to the UI thread so this method works whichever thread
            // calls it.
            RunOnUiThread(() => 
            {
                if(_tvLoading != null)
                    _tvLoading.Text = Android.App.Application.Context.GetString(Resource.String.loadingGoogle);
            });

            int iResultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this.ApplicationContext);
            
            if (iResultCode != 0)
            {
                // If GetErrorDialog throws or returns null, the code falls back to a custom alert
                // that cannot be cancelled.
                Dialog googleErrorDialog = null;
                try
                {
                    googleErrorDialog = GoogleApiAvailability.Instance.GetErrorDialog(this, iResultCode, 0);
                }
                catch (Exception ex)
                {
                }
                
                if (googleErrorDialog != null)
                {
                    googleErrorDialog.Show();
                }
                else
                {
                    var googlePlayServicesMsgBox = new AlertDialog.Builder(this);
                    googlePlayServicesMsgBox.SetTitle("Update Google Play Services...");
                    googlePlayServicesMsgBox.SetMessage("Please update the google play services from the play store to continue.");
                    googlePlayServicesMsgBox.SetCancelable(false);
                    // OK first tries the resolution pending intent. If sending it throws, the app
                    // opens the Play Services store listing with NoHistory instead. Either way the
                    // splash finishes afterwards.
                    googlePlayServicesMsgBox.SetPositiveButton("OK", (sender, e) =>
                    {
                        try
                        {
                            var appIntent = new Intent();
                            try
                            {
                                GoogleApiAvailability.Instance.GetErrorResolutionPendingIntent(this.ApplicationContext, iResultCode, 0).Send(this.ApplicationContext, 0, appIntent);
                            }
                            catch (Exception ex)
                            {
                                var browserIntent = new Intent("android.intent.action.VIEW", Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.gms"));
                                browserIntent.AddFlags(ActivityFlags.NoHistory);
                                StartActivity(browserIntent);
                            }
                            this.Finish();
                        }
                        catch (Exception ex)
                        {
                            this.Finish();
                        }
                    });
                    googlePlayServicesMsgBox.Show();
                }
            }
        }

        /// <summary>
        /// Returns true while the wizard has not been shown. When no preferences exist yet, it
        /// stores a default record (wizard not shown, terms not agreed) and returns true. This
        /// method never sets HasDisplayedWizard itself.
        /// </summary>
        private bool IsFirstRun() {
            AppPreference appPreferences = App.Current.Preferences.GetAppPreferences();
            if (appPreferences == null) {
                // create the prefernce entry
                appPreferences = new AppPreference {
                    HasDisplayedWizard = false,
                    HasAgreedTerms = false
                };
                App.Current.Preferences.Add<AppPreference>(appPreferences);
                return true;
            } else {
                return !appPreferences.HasDisplayedWizard;
            }
        }
    }
}
