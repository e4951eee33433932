/*
 * Runs a text search from the map page and moves the map to what was found. DoSearch takes the
 * text from its argument or the search bar, shows the loading page, and awaits GetSearchResults.
 * That method builds a SearchBLL from the app's current device and content profiles. The result is
 * handled by type: a single campground selects its pin, several campgrounds or one keyword
 * location pan the map through GoToPosition, several keyword locations open a picker popup, and
 * anything else shows a no-results alert. Every UI change is posted to the main thread because the
 * search await uses ConfigureAwait(false).
 */
using Plugin.FirebaseCrashlytics;
using Polly;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Maps;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Views.Campground;
using Renvedor.MobileApplicationV3.Views.FindRenvedor;
using SkiaSharp;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class MapPage : ContentPage
    {
        private async Task DoSearch(string searchText = null)
        {
            // An argument that is null or empty falls back to the search bar's current text, so
            // calling DoSearch() with nothing searches what the user typed.
            if (string.IsNullOrEmpty(searchText))
            {
                searchText = CampgroundSearchBar.Text.Trim();
            }
            else
            {
                searchText = searchText.Trim();
                // Text passed in from elsewhere is written back to the bar, so the bar shows the
                // query that was actually run.
                MainThread.BeginInvokeOnMainThread(() => { CampgroundSearchBar.Text = searchText; });
            }

            // The suggestion list is hidden together with showing the loading page, so it does not
            // sit on top of the results.
            MainThread.BeginInvokeOnMainThread(() => { DependencyService.Get<ILoadingPageService>().ShowLoadingPage(); autoSuggestListView.IsVisible = false; });
            var searchResult = await GetSearchResults(searchText).ConfigureAwait(false);
            MainThread.BeginInvokeOnMainThread(() => { DependencyService.Get<ILoadingPageService>().HideLoadingPage(); });

            if (searchResult?.SearchResultType == SearchResult.SearchResultTypes.Campground && searchResult.Campgrounds?.Count > 0)
            {
                // A campground result with no locations matches neither inner branch, so nothing
                // on the map changes.
                if (searchResult.SearchLocationList?.Count > 0)
                {
                    // search for a single campground
                    if (searchResult.Campgrounds != null && searchResult.Campgrounds.Count == 1)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // get the corresponding pin
                            Pin pin = map.Pins.FirstOrDefault(x => x.Label == searchResult.Campgrounds[0].CampgroundID.ToString());
                            // Pins are matched by a label holding the campground ID as a string; a
                            // campground not yet on the map gets a new pin added first.
                            if (pin == null)
                            {
                                pin = CreatePin(searchResult.Campgrounds[0].CampgroundID);
                                map.Pins.Add(pin);
                            }

                            // Selection and the card callback run only when the pin is not already
                            // selected, and the previous pin is kept in SelectedPinLast.
                            if (pin != map.SelectedPin)
                            {
                                map.SelectedPinLast = map.SelectedPin;
                                map.SelectedPin = pin;
                                map.OnCardClicked.Invoke(pin);
                            }
                        });
                    }
                    // search for multiple campgrounds
                    else if (searchResult.Campgrounds?.Count > 0)
                    {
                        // With several campgrounds the map only pans to the first search location;
                        // no pin is selected.
                        GoToPosition(searchResult.SearchLocationList[0].Latitude, searchResult.SearchLocationList[0].Longitude);
                    }
                }
            }
            else if (searchResult?.SearchResultType == SearchResult.SearchResultTypes.Keyword && searchResult.SearchLocationList?.Count > 0)
            {
                if (searchResult.SearchLocationList.Count == 1) // if 1 location found, then go to that lat/long
                {
                    GoToPosition(searchResult.SearchLocationList[0].Latitude, searchResult.SearchLocationList[0].Longitude);
                }
                else // If more then one location found, then show the user a popup to let the user pick the location that the user meant
                {
                    // The popup lists every location found and handles both a tap on a row and the
                    // close button.
                    FindRenvedorLocationPopup locationPopup = new FindRenvedorLocationPopup(searchResult.SearchLocationList);
                    locationPopup.OnLocationTapped += (sender1, sender2) =>
                    {
                        // The tap parameter is read as the row's view model, and its latitude and
                        // longitude are converted to doubles before panning.
                        var item = ((TappedEventArgs) sender2).Parameter as FindARenvedorListItemViewModel;
                        Helpers.Position database_point = new Helpers.Position(Convert.ToDouble(item.SearchData.Latitude), Convert.ToDouble(item.SearchData.Longitude), 0d);
                        GoToPosition(database_point.Latitude, database_point.Longitude);
                        // The popup is closed after the map has been told to move.
                        MainThread.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PopAsync(); });
                    };
                    locationPopup.OnCloseTapped += (sender1, sender2) =>
                    {
                        MainThread.BeginInvokeOnMainThread(async () => { await Navigation.PopPopupAsync(); });
                    };
                    MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushPopupAsync(locationPopup));
                }
            }
            else
            {
                // The alert text depends on whether the device profile reports a connection, so an
                // offline search gets its own message.
                MainThread.BeginInvokeOnMainThread(() => { RenvedorApp.Current.MessageManager.ShortAlert(RenvedorApp.Current.GetDeviceProfile().HasConnection ? AppResources.FindARenvedor_NoResults : AppResources.FindARenvedor_NoResultsNoConnection); autoSuggestListView.IsVisible = false; });
            }
        }

        public async Task<SearchResult> GetSearchResults(string searchText)
        {
            DeviceProfile profile = RenvedorApp.Current.GetDeviceProfile();
            ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
            // A new SearchBLL is built on each call, so it always uses the profiles current at
            // search time.
            SearchBLL searchBLL = new SearchBLL(profile, contentProfile);

            return await searchBLL.SearchAsync(searchText).ConfigureAwait(false);
        }

        private void GoToPosition(double latitude, double longitude)
        {
            // Posting to the main thread lets callers use this from background continuations, such
            // as after the search await.
            MainThread.BeginInvokeOnMainThread(() => { map.OnLocationChanged.Invoke(new Xamarin.Forms.GoogleMaps.Position(latitude, longitude)); });
        }
       
        private void CampgroundListing_BookingClicked(object sender, EventArgs e)
        {
            if (sender is ImageButton button)
            {
                if (button.BindingContext is CampgroundListItemViewModel campground)
                {
                    // The reservation page is pushed only when no modal is open, so repeated taps
                    // do not stack several pages.
                    if (Navigation.ModalStack.Count == 0)
                    {
                        // The page is pushed modally on the Detail navigation of the main
                        // FlyoutPage, not on this page's own navigation.
                        MainThread.BeginInvokeOnMainThread(async () =>
                            await ((Application.Current.MainPage as FlyoutPage)?.Detail).Navigation.PushModalAsync(new ReservePage(campground.CampgroundID, "")));
                    }
                }
            }
        }
    }
}
