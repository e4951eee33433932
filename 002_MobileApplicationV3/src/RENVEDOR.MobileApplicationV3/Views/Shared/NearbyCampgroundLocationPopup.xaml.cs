/*
 * Lets the user set, confirm or clear a nearby location that is kept in app preferences. When the
 * popup appears, the text box is filled with the stored location name. Save checks connectivity
 * and sends the typed text to the search service. It then asks the user to confirm the first
 * location or campground match before storing its name and coordinates. Clear removes the stored
 * name, resets the last-update date and asks the app to update the location again. UI work is
 * posted to the main thread, and any dismissal raises OnPopupClosed.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Rest;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NearbyCampgroundLocationPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Raised with EventArgs.Empty as the payload, so subscribers learn only that the popup
        /// went away, not how or with what result.
        /// </summary>
        public event EventHandler<object> OnPopupClosed;

        /// <summary>
        /// Runs on every disappearance, whether from Save, Clear, Close or any other dismissal.
        /// </summary>
        protected override void OnDisappearing()
        {
            OnPopupClosed?.Invoke(this, EventArgs.Empty);
        }

        public NearbyCampgroundLocationPopup()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The stored name is read asynchronously inside a main-thread callback, so the
                // text box can be assigned directly after the await.
                txtLocation.Text = await RenvedorApp.Current.Preferences.LocationNearby();
            });
        }

        async void Save_Clicked(object sender, System.EventArgs e)
        {
            // The cast assumes the handler is wired only to a Button. The button is disabled to
            // block double submits while the search runs, and every branch below enables it again.
            Button buttonClicked = (Button)sender;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                buttonClicked.IsEnabled = false;
            });

            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            // Wi-Fi always passes this check. Otherwise the Wi-Fi-only preference must be off and
            // some connection must exist. For example, a cellular-only device with WifiOnlyUpdates
            // set to true falls through to the no-connection alert.
            if ((deviceProfile.IsWifiConnected) || (!await RenvedorApp.Current.Preferences.WifiOnlyUpdates() && deviceProfile.HasConnection))
            {
                //location was entered and text is not empty
                if (!string.IsNullOrWhiteSpace(txtLocation.Text))
                {
                    // Because of ConfigureAwait(false), the code after this await may run off the
                    // UI thread, which is why each later UI change is wrapped in
                    // BeginInvokeOnMainThread.
                    SearchResponse searchResponse = await new SearchApiBLL(deviceProfile, null, AppSettings.SearchServicesBaseUrl).SearchAsync(txtLocation.Text).ConfigureAwait(false);

                    if ((searchResponse != null) && (searchResponse.Success))
                    {
                        //we have a match
                        if ((searchResponse.SearchResult != null) && (searchResponse.SearchResult.SearchLocationList?.Count > 0))
                        {
                            //we have a render point, between states, counties, cities, etc.  so use the lat/long that is returned for the distance
                            var latitude = searchResponse.SearchResult.SearchLocationList[0].Latitude;
                            // Location matches take priority over campgrounds, and only the first
                            // entry of either list is used.
                            var longitude = searchResponse.SearchResult.SearchLocationList[0].Longitude;
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                bool okToContinue = await DisplayAlert(AppResources.NearbyLocationPopup_LocationFound, string.Format(AppResources.NearbyLocationPopup_ConfirmationMessage, searchResponse.SearchResult.SearchLocationList[0].Location), "Yes", "No");

                                if (okToContinue)
                                {
                                    //store the lat/long
                                    Position position = new Position(latitude, longitude);

                                    // The name is stored first and the coordinates second, and the
                                    // popup closes only after both writes are awaited.
                                    await RenvedorApp.Current.Preferences.LocationNearby(searchResponse.SearchResult.SearchLocationList[0].Location);
                                    await RenvedorApp.Current.Preferences.LocationNearbyLatLong(position);
                                    
                                    ClosePopup();
                                    buttonClicked.IsEnabled = true;
                                }
                                else
                                {
                                    buttonClicked.IsEnabled = true;
                                }
                            });
                        }
                        //Use the campground as the lat/long
                        else if ((searchResponse.SearchResult != null) && (searchResponse.SearchResult.Campgrounds?.Count > 0))
                        {
                            // Campground coordinates need an explicit cast to double before the
                            // Position can be built.
                            var latitude = searchResponse.SearchResult.Campgrounds[0].Latitude;
                            var longitude = searchResponse.SearchResult.Campgrounds[0].Longitude;

                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                // Unlike the location branch, this one confirms and stores the
                                // user's typed text, not the campground's name.
                                bool okToContinue = await DisplayAlert(AppResources.NearbyLocationPopup_LocationFound, string.Format(AppResources.NearbyLocationPopup_ConfirmationMessage, txtLocation.Text), AppResources._yes, AppResources._no);

                                if (okToContinue)
                                {
                                    //store the lat/long
                                    Position position = new Position((double)latitude, (double)longitude);

                                    await RenvedorApp.Current.Preferences.LocationNearby(txtLocation.Text);
                                    await RenvedorApp.Current.Preferences.LocationNearbyLatLong(position);

                                    ClosePopup();
                                    buttonClicked.IsEnabled = true;
                                    position = null;
                                }
                                else
                                {
                                    buttonClicked.IsEnabled = true;
                                }
                            });
                        }
                        else
                        {
                            // ShowNoResultsMessage posts its own alert to the main thread, so the
                            // button is enabled again before the alert appears.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                ShowNoResultsMessage();
                                buttonClicked.IsEnabled = true;
                            });
                        }
                    }
                    else
                    {
                        // Reached when the response is null or reports that the search did not
                        // succeed.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            ShowNoResultsMessage();
                            buttonClicked.IsEnabled = true; 
                        });
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // Empty or whitespace text simply dismisses the popup and leaves the
                        // stored preferences unchanged.
                        await this.Navigation.PopPopupAsync();
                        buttonClicked.IsEnabled = true;
                    });
                }
            }
            //no connection
            else
            {
                // Shown when the device has no connection, or has only a non-Wi-Fi connection
                // while Wi-Fi-only updates are on. No search is attempted.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.NearbyLocationPopup_NoConnectionTitle, AppResources.NearbyLocationPopup_NoConnectionMessage, AppResources._close);
                    buttonClicked.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Pops only when the global popup stack is non-empty, so a call made after every popup is
        /// gone does nothing rather than failing.
        /// </summary>
        void ClosePopup()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (PopupNavigation.Instance != null && PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await this.Navigation.PopPopupAsync();
                }
            });
        }

        /// <summary>
        /// Posts the alert itself, so callers on any thread can use it.
        /// </summary>
        void ShowNoResultsMessage()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(AppResources._error, AppResources.NearbyLocationPopup_NoLocationErrorMessage, AppResources._tryagain);
            });
        }

        async void Clear_Clicked(object sender, System.EventArgs e)
        {
            Button buttonClicked = (Button)sender;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                buttonClicked.IsEnabled = false;
            });

            // Both profiles are captured before the preferences change and are passed to the
            // update attempt below.
            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();

            // The stored latitude and longitude are not cleared here; only the name is set to null
            // and the last-update date is set to DateTime.MinValue.
            await RenvedorApp.Current.Preferences.LocationNearby(null);
            await RenvedorApp.Current.Preferences.DateLastUpdateLocation(DateTime.MinValue);

            // ConfigureAwait(false) again means the text reset and the button re-enable below must
            // be posted to the main thread.
            await RenvedorApp.Current.AttemptToUpdateLocationAsync(deviceProfile, contentProfile, false).ConfigureAwait(false);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                txtLocation.Text = string.Empty;
                buttonClicked.IsEnabled = true;
            });

            // Safe to call from a background continuation because ClosePopup posts its own pop to
            // the main thread.
            ClosePopup();
        }

        void Close_Clicked(object sender, System.EventArgs e)
        {
            Button buttonClicked = (Button)sender;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                buttonClicked.IsEnabled = false;
                // The button is enabled again as soon as the pop is queued, not after the pop
                // completes.
                ClosePopup();
                buttonClicked.IsEnabled = true;
            });
        }
    }
}
