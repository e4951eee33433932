/*
 * Shows the privacy tab of a three-tab about section. On appearing, it highlights the privacy tab,
 * dims the other two, then logs a page-load analytics event. The terms and device info tab
 * handlers push their pages on the main thread.
 */
using Renvedor.MobileApplicationV3.Helpers;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Views.Admin;

namespace Renvedor.MobileApplicationV3.Views.Default
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPrivacyPage : ContentPage
	{

		public AboutPrivacyPage()
		{
			InitializeComponent();
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Tab styling happens before the await, so it still runs on the calling UI thread.
			NavigationHelper.MakeBottomButtonInactive(TermsOfUseLabel, TermsHighlightBar);
			NavigationHelper.MakeBottomButtonActive(PrivacyLabel, PrivacyHighlightBar);
			NavigationHelper.MakeBottomButtonInactive(DeviceInfoLabel, DeviceInfoHighlightBar);

			// For this class the name is "default_AboutPrivacyPage".
			string pageName = $"default_{GetType().Name}";
			string pUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
			// A null user ID is logged as an empty string.
			AnalyticsHelper.AddPageLoadEvent(pageName, null, pUserId ?? "");
		}
		protected void OnTermsButtonClicked(object sender, EventArgs e)
		{
			Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.PushAsync(new AboutTermsPage());
			});
		}
		async void OnPrivacyButtonClicked(object sender, EventArgs e)
		{
			
		}
		protected void OnDeviceInfoButtonClicked(object sender, EventArgs e)
		{
			Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.PushAsync(new DeviceInfoPage());
			});
		}
	}
}
