/*
 * Shows a popup with a campground's locator map image and driving directions, and can open the
 * device's maps app for driving navigation. The constructor stores the map path, directions text
 * and campground, then builds the view. Each time the popup appears, the stored values fill the
 * view, and a control whose value is blank is hidden. Cancel closes the popup, and Navigate sends
 * the campground's coordinates and name to the maps app.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Resx;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Renvedor.MobileApplicationV3.Models;
using FFImageLoading.Forms;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectionsModal : PopupPage
    {
        private string _locatorMap;
        private string _drivingDirections;
        private Models.Campground _campground;

        public DirectionsModal(string locatorMap, string drivingDirections, Models.Campground campground)
        {
            _locatorMap = locatorMap;
            _drivingDirections = drivingDirections;
            _campground = campground;
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so the view is filled again from the same stored values each
        /// time.
        /// </summary>
        protected override void OnAppearing()
        {
            DefaultDataBind();
        }

        private void DefaultDataBind()
        {
            if (!string.IsNullOrWhiteSpace(_locatorMap))
            {
                MainThread.BeginInvokeOnMainThread(() => {
                        // The path is joined to the fixed host with no separator added, so it must
                        // carry any leading slash.
                        iLocatorMap.Source = "https://www.campground-site.example" + _locatorMap + "?height=400&quality=60";
                    }
                );
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => { iLocatorMap.IsVisible = false; });
            }

            if (!string.IsNullOrWhiteSpace(_drivingDirections))
            {
                // Directions under 150 characters (for example, 80) get a fixed frame height of
                // 400; longer text leaves the frame height unchanged here.
                if (_drivingDirections.Length < 150)
                {
                    MainThread.BeginInvokeOnMainThread(() => { directionsFrame.HeightRequest = 400; });
                }
                MainThread.BeginInvokeOnMainThread(() => { lDrivingDirections.Text = _drivingDirections; });
            }
            else
            {
                // With no directions, the label is collapsed to zero height and the frame shrinks
                // to 380.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    lDrivingDirections.IsVisible = false;
                    lDrivingDirections.HeightRequest = 0;
                    directionsFrame.HeightRequest = 380;
                });
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () => {
                await Navigation.PopPopupAsync();
            });
        }

        private void Navigate_Clicked(object sender, EventArgs e)
        {
            Location location = new Location(Convert.ToDouble(_campground.Latitude), Convert.ToDouble(_campground.Longitude));
            MapLaunchOptions options = new MapLaunchOptions { Name = _campground.Name, NavigationMode = NavigationMode.Driving };

            MainThread.BeginInvokeOnMainThread(async () => {
                await Map.OpenAsync(location, options);
            });
        }
    }
}
