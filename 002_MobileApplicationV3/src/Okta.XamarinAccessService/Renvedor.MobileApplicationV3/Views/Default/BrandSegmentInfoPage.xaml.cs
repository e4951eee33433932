/*
 * Shows a XAML page and, each time it appears, logs a page-load analytics event named "default_"
 * plus the class name, tagged with the logged-in user's ID.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Views.Default
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BrandSegmentInfoPage : ContentPage
	{
		public BrandSegmentInfoPage()
		{
			InitializeComponent();
		}
		protected override async void OnAppearing()
		{
			string pageName = "default_" + this.GetType().Name;
			var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
			// A null user ID is sent as an empty string.
			AnalyticsHelper.AddPageLoadEvent(pageName, null, userId ?? "");
		}
	}
}
