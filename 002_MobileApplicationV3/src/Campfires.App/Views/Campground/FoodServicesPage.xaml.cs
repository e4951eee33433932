using System;
using System.Linq;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FoodServicesPage : ContentPage
	{
		public event EventHandler<object> OnClosed;
		
		/// <summary>
		/// This campground class will be used to pass food services down to the food service
		/// detail page.
		/// </summary>
		private Models.Campground _campground;
		
		/// <summary>
		/// Overriden to raise the closed event.
		/// </summary>
		protected override void OnDisappearing()
		{
			this.OnClosed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Constructor taking a campground for which the food
		/// services will be passed to the food service detail page.
		/// </summary>
		public FoodServicesPage(Models.Campground campground)
		{
			this._campground = campground;

			InitializeComponent();
			MainThread.BeginInvokeOnMainThread(() =>
			{
				this.BindingContext = campground;
			});
		}

		/// <summary>
		/// Tapped event for each food services item.
		/// </summary>
		private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<Models.ILoadingPageService>().ShowLoadingPage();
				});
			}
            else
            {
				MainThread.BeginInvokeOnMainThread(() =>
				{
					FoodServicesCollectionView.IsVisible = false;
				});
			}				

			var tappedEvent = (TappedEventArgs)e;
			var foodServicesToDisplay = _campground.FoodServices.FirstOrDefault(x => x.Alias.Equals(tappedEvent.Parameter));

			if (foodServicesToDisplay != null)
			{
				var foodServiceDetailPage = new FoodServiceDetailPage(this._campground.Alias, foodServicesToDisplay);

				foodServiceDetailPage.OnClosed += (sender1, sender2) =>
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						FoodServicesCollectionView.IsVisible = true;
					});
				};

				MainThread.BeginInvokeOnMainThread(async () =>
				{
					await (Xamarin.Forms.Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(foodServiceDetailPage);
				});
			}
		}

		private async void ShareToolbarItem_Clicked(object sender, EventArgs e)
		{
			await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest()
			{
				Uri = AppSettings.BaseImageUrl + "/campgrounds/" + _campground.Alias + "/food/"
			});
		}
	}
}
