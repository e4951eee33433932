/*
 * Shows the terms screen. The terms text comes from a string resource and is rendered as HTML.
 * Disagree and Agree both send an analytics event first. Disagree then ends the app's process.
 * Agree records on the app preferences that the terms were accepted and the wizard was shown, then
 * opens WizardPreferences.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Text.Method;
using Android.Text;
using System;
using Renvedor.Mobile.Models;

namespace Renvedor.AndroidApp
{
	[Activity (Label = "", Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash", NoHistory = true)]		
	class WizardTOS : Renvedor.Mobile.AL.ActivityBase
	{

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
            this.AnalyticsScreenName = "Wizard TOS";
            
			RequestWindowFeature (WindowFeatures.NoTitle);
			Window.SetFlags (WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

			SetContentView (Resource.Layout.WizardTOS);

			TextView tvPP = FindViewById<TextView> (Resource.Id.tvPP);
			// Html.FromHtml turns the markup in the tosTandC resource into styled text for the
			// view.
			if ( tvPP != null)
				tvPP.TextFormatted = Html.FromHtml(GetString(Resource.String.tosTandC));

			Button btnDisagree = FindViewById<Button> (Resource.Id.btnDisagree);
			if (btnDisagree != null)
				btnDisagree.Click += ((sender, e) => {
                    try
                    { 
                        // Any exception from the send is rethrown, so the lines after it run only
                        // when the event was sent without error.
                        App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                               .SetCategory("Wizard")
                                               .SetAction("Button Click: Disagree")
                                               .SetLabel("Wizard TOS Screen")
                                               .Build());
                    }
                    catch(Exception ex)
                    {
                        throw;
                        
                    }
                    // Ends the process that has the app's own process id.
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    this.Finish();
                });

			Button btnAgree = FindViewById<Button> (Resource.Id.btnAgree);
			if (btnAgree != null)
				btnAgree.Click += ((sender, e) => {
                    try
                    { 
                        App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                               .SetCategory("Wizard")
                                               .SetAction("Button Click: Agree")
                                               .SetLabel("Wizard TOS Screen")
                                               .Build());
                    }
                    catch(Exception ex)
                    {
                        throw;
                        
                    }
                   AppPreference appPreferences = App.Current.Preferences.GetAppPreferences();
                    // When no app preferences are returned, nothing is saved, but
                    // WizardPreferences still opens.
                    if( appPreferences != null ) {
                        // Both flags are set together and saved in one Update call.
                        appPreferences.HasAgreedTerms = true;
                        appPreferences.HasDisplayedWizard = true;
                        App.Current.Preferences.Update<AppPreference>(appPreferences);
                    }
                  
					Intent nextActivity = new Intent (this, typeof(WizardPreferences));
					StartActivity (nextActivity);
                });
		}
        
        protected override void FinishedInitializing()
        {
        }
	}
}
