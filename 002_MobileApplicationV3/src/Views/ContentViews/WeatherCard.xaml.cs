/*
 * Shows at most one weather summary in StackLayoutWeather through a bound observable list.
 * RefreshWeather fetches the summary via WeatherBLL, built from the app's device and content
 * profiles. It then replaces the list contents on the main thread, keeping only a complete
 * summary.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Services;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherCard : ContentView
    {
        ObservableCollection<WeatherSummaryViewModel> WeatherList;
        public WeatherCard()
        {
            InitializeComponent();
            WeatherList = new ObservableCollection<WeatherSummaryViewModel>();
            // Bound once, so later Clear and Add calls redraw the layout.
            BindableLayout.SetItemsSource(StackLayoutWeather, WeatherList);
        }

        public async Task RefreshWeather()
        {
            var weatherCollection = await GetWeatherSummary().ConfigureAwait(false);

            // The awaited continuation may run off the UI thread, so the bound collection is
            // changed on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                WeatherList.Clear();
                if ((weatherCollection != null) && (weatherCollection?.CurrentConditions != null))
                {
                    // A coordinate of exactly 0 counts as missing, and a null or incomplete result
                    // leaves the card empty.
                    if ((weatherCollection?.Forecasts != null) && (weatherCollection?.Latitude != 0) && (weatherCollection?.Longitude != 0))
                    {
                        WeatherList.Add(weatherCollection);
                    }
                }
            });
        }

        static async Task<WeatherSummaryViewModel> GetWeatherSummary()
        {
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            WeatherSummaryViewModel viewModel = new WeatherSummaryViewModel();
            var bll = new WeatherBLL(deviceProfile, contentProfile);
            return await bll.GetWeatherSummaryViewModelAsync().ConfigureAwait(false);
        }
    }
}
