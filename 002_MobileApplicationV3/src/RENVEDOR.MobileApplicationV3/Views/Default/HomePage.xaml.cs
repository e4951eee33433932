/*
 * Fills the home page each time it appears: the app's device and content profiles are used to get
 * the user, whose upcoming stays load first, then the nearby and favourite campground lists, then
 * the prompts and weather card refresh, each awaited in turn. Both campground lists reload through
 * one method, which also runs when a card's favourite is clicked. A card's navigate click opens
 * the map for that campground on the flyout's detail stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class HomePage : ContentPage
    {
        private HomePageViewModel _viewModel;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            // The user lookup needs both profiles, so they are read first.
            var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile);
            var reservationsBLL = new Models.ReservationsBLL(deviceProfile, contentProfile, new Models.CampgroundsBLL(contentProfile));
            // Each list is replaced by a new collection rather than changed in place.
            _viewModel.UpcomingStays = new ObservableCollection<ReservationDetailsViewModel>(await reservationsBLL.GetUpcomingReservationsViewModelAsync(user));
            await LoadCampgroundsAsync();

            await HomePrompts.RefreshHomePrompts();
            await WeatherCard.RefreshWeather();
        }

        private async Task LoadCampgroundsAsync()
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            // Nearby campgrounds are looked up around the position read from preferences.
            var nearbyPosition = await RenvedorApp.Current.Preferences.LocationNearbyLatLong();
            _viewModel.NearbyCampgrounds = new ObservableCollection<CampgroundListItemViewModel>(await new Models.CampgroundsBLL(contentProfile).GetNearbyCampgroundsViewModelAsync(nearbyPosition));
            _viewModel.FavoriteCampgrounds = new ObservableCollection<CampgroundListItemViewModel>(await RenvedorApp.Current.Preferences.GetFavoriteCampgroundsAsync(contentProfile, deviceProfile));
        }

        // The card has stored the favourite: both lists show it anew.
        private Task CampgroundCard_FavoriteClicked(object sender, EventArgs e)
        {
            return LoadCampgroundsAsync();
        }

        private void CampgroundCard_NavigateClicked(object sender, EventArgs e)
        {
            // The card passes the campground id as sender; any sender that is not a boxed int
            // throws here.
            var campgroundId = (int)sender;
            // The push runs on the main thread, and the main page must be a FlyoutPage or the cast
            // yields null and the call throws.
            MainThread.BeginInvokeOnMainThread(async () =>
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new MapPage(campgroundId)));
        }

        private object LoadForecastTemplate()
        {
            return CreateForecastDayView();
        }
    }
}
