/*
 * Detail page for a hot deal that binds to the HotDealViewModel it is given and logs a page-load
 * analytics event each time it appears. Sharing sends a link built from the deal's alias, and
 * booking opens a modal ReservePage with the campground ID and deal code. Both actions run on the
 * main thread.
 */
using System;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DealsDetailPage : ContentPage
	{
		private IEventTracker _eventTracker;
		private HotDealViewModel _hotDealViewModel;

		public DealsDetailPage(HotDealViewModel hotDealViewModel)
		{
			InitializeComponent();

			_hotDealViewModel = hotDealViewModel;

			BindingContext = _hotDealViewModel;
			_eventTracker = DependencyService.Get<IEventTracker>();
		}

		protected override async void OnAppearing()
		{
			var name = $"campground_{GetType().Name}";
			var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
			// A missing user ID is logged as an empty string rather than null.
			AnalyticsHelper.AddPageLoadEvent(name, null, userId ?? "");
		}

		private void Share_Clicked(object sender, System.EventArgs e)
		{
			MainThread.BeginInvokeOnMainThread(async () => {
                await Share.RequestAsync(new ShareTextRequest
                    {
                        Uri = $"{AppSettings.BaseImageUrl}/campgrounds/{_hotDealViewModel.Alias}/hot-deals/"
                    });
            });
        }

		private void Book_Clicked(object sender, System.EventArgs e)
		{
			int campId;

			// If CampgroundId does not parse as an integer, for example null or "abc", the tap
			// does nothing.
			if (int.TryParse(_hotDealViewModel.CampgroundId, out campId))
			{
				MainThread.BeginInvokeOnMainThread(async () => {
					await Navigation.PushModalAsync(new ReservePage(campId, _hotDealViewModel.Code));
				});
			}
		}
	}
}
