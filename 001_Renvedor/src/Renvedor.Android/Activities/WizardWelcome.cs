/*
 * Shows the first wizard screen full screen. Tapping Next opens WizardTOS, and NoHistory keeps
 * this screen off the back stack once the user leaves it.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;

namespace Renvedor.AndroidApp
{
	[Activity (Label = "", Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash", NoHistory = true)]		
	class WizardWelcome : Renvedor.Mobile.AL.ActivityBase
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
            this.AnalyticsScreenName = "Wizard Welcome";
            
			RequestWindowFeature (WindowFeatures.NoTitle);
			Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

			SetContentView (Resource.Layout.WizardWelcome);

			Button btnWelcomeNext = FindViewById<Button> (Resource.Id.btnWelcomeNext);
			// Without this button the screen offers no way to continue the wizard.
			if (btnWelcomeNext != null)
				btnWelcomeNext.Click += ((sender, e) => {
					Intent nextActivity = new Intent (this, typeof(WizardTOS));
					StartActivity (nextActivity);
				});
		}
        
		protected override void FinishedInitializing()
		{
		}
	}
}
