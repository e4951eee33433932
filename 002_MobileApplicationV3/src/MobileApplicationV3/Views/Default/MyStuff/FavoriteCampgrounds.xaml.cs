/*
 * Shows the user's favorite campgrounds as cards and rebuilds the list each time the page appears.
 * On appearing it shows a loading overlay and fetches favorites through CampgroundsBLL using the
 * stored content and device profiles. It then either runs them through the app-wide campground
 * filter, or marks them all as matches and sorts them by distance. Each campground is wrapped in a
 * list-item view model and added to the bound collection. A separate Appearing handler styles the
 * toolbar filter icon by whether that app filter is empty, and the card and toolbar handlers push
 * the map, filter or reservation page onto the flyout detail's navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Views.Shared;
using System.Globalization;
using Renvedor.MobileApplicationV3.Views.Campground;

namespace Renvedor.MobileApplicationV3.Views.Default.MyStuff
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoriteCampgrounds : ContentPage
    {
        /// <summary>
        /// The same collection instance is kept across appearances, so the ListView binding set on
        /// the first appearance stays valid while later appearances clear and refill it.
        /// </summary>
        public ObservableCollection<CampgroundListItemViewModel> _favoriteCampgroundList;
        CampgroundFilter _campgroundFilter;
        IFormatProvider _formatProvider = new CultureInfo("en-US").NumberFormat;

        public FavoriteCampgrounds()
        {
            InitializeComponent();

            // Subscribed once in the constructor, so this handler runs each time the page is
            // shown, alongside OnAppearing.
            Appearing += PageAppearing;
        }

        private void PageAppearing(object sender, EventArgs e)
        {
            var filterIconFontImage = new FontImageSource()
            {
                Glyph = "\uf0b0"
            };

            // A non-empty filter gets the solid font in red and an empty one the regular font in
            // gray, so the icon signals whether filtering is active; the size is the same in both
            // branches.
            if (!RenvedorApp.Current.IsCampgroundFilterEmpty())
            {
                filterIconFontImage.FontFamily = "FontAwesomeSolid";
                filterIconFontImage.Color = (Color)Xamarin.Forms.Application.Current.Resources["Red"];
                filterIconFontImage.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                filterIconFontImage.FontFamily = "FontAwesomeRegular";
                filterIconFontImage.Color = (Color)Xamarin.Forms.Application.Current.Resources["Gray"];
                filterIconFontImage.Size = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }

            // The icon is assigned on the main thread because it changes a toolbar item.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                FilterToolbarItem.IconImageSource = filterIconFontImage;
            });
        }

        protected override async void OnAppearing()
        {
            // The overlay is shown here and hidden only after every campground has been added to
            // the list.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
            });

            // The first appearance creates and binds the collection; clearing on later appearances
            // keeps entries from being duplicated when the page is shown again.
            if (_favoriteCampgroundList == null)
            {
                _favoriteCampgroundList = new ObservableCollection<CampgroundListItemViewModel>();

                // Set the list to use the campground view model
                CampgroundListingListView.ItemsSource = _favoriteCampgroundList;
            }
            else
            {
                _favoriteCampgroundList.Clear();
            }

            List<Models.Campground> campgrounds = new List<Models.Campground>();

            // Get local profile stored in the app
            ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            CampgroundsBLL campgroundsBLL = new CampgroundsBLL(contentProfile);

            // Get the filter if there is one (could be empty)
            _campgroundFilter = RenvedorApp.Current.CampgroundFilter;

            // Get the list of all favorite campgrounds
            campgrounds = await campgroundsBLL.GetFavoriteCampgrounds(deviceProfile, contentProfile);

            // If there's a filter, we need to apply it (even if its empty since the Except filters might have changed it) /
            // so the list matches if the user used the map page to filter campgrounds
            if (_campgroundFilter != null)
            {
                // Filter the campgrounds
                CampgroundFilterBLL campgroundFilterBLL = new CampgroundFilterBLL();
                // The list is passed by ref so the filter logic can replace or reorder it; the
                // distance sort below applies only when there is no filter object at all.
                campgroundFilterBLL.FilterCampgrounds(ref campgrounds, _campgroundFilter);
            }
            else
            {
                // We just need to sort the list based on distance since they all match the filter if there is no filter
                for (var i = 0; i < campgrounds.Count; i++)
                {
                    // Copying the item, setting both flags and writing it back keeps the change
                    // even if Campground is a value type.
                    var tempCamp = campgrounds[i];
                    tempCamp.IsFilterMatch = true;  // Set them all as filter matches
                    tempCamp.IsFiltered = true;     // Set them all filtered
                    campgrounds[i] = tempCamp;
                }

                // Ascending order, so distances 12, 3 and 7 become 3, 7 and 12.
                campgrounds = campgrounds.OrderBy(c => c.DistanceFromCurrentLocation).ToList();
            }

            foreach (var campground in campgrounds)
            {
                var tempCampground = campground;

                // The photo width and distance type are read for every campground inside the loop,
                // and each view model is added as soon as it is built, so the bound list grows one
                // item at a time.
                var maxPhotoReqWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile);
                var distanceType = await RenvedorApp.Current.Preferences.DistanceType();
                var campgroundListItemVM = CampgroundListItemViewModelFactory.Construct(tempCampground, maxPhotoReqWidth, distanceType, true, DistanceFromLocationType.Current);
                _favoriteCampgroundList.Add(campgroundListItemVM);
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ILoadingPageService>().HideLoadingPage();
            });

            // For this page the name is "mystuff_FavoriteCampgrounds"; a null user id is logged as
            // an empty string.
            string pageName = "mystuff_" + this.GetType().Name;
            string loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(pageName, null, loggedInUserId ?? "");
        }

        private void CampgroundCard_NavigateClicked(object sender, EventArgs e)
        {
            // The card raises this event with the campground id as the sender, and an id of 0 is
            // ignored.
            var campgroundId = (int)sender;
            if (campgroundId != 0)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Casts MainPage to FlyoutPage and pushes the map onto its Detail navigation
                    // stack.
                    await (Xamarin.Forms.Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new MapPage(campgroundId));  // The map isn't in a shell anymore
                });
            }
        }

        private void Filter_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await (Xamarin.Forms.Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new FilterPage());
            });
        }

        private void CampgroundListing_BookingClicked(object sender, EventArgs e)
        {
            // The button's BindingContext is the row's view model; if either cast yields null,
            // nothing happens.
            ImageButton button = sender as ImageButton;

            if (button != null)
            {
                CampgroundListItemViewModel campground = button.BindingContext as CampgroundListItemViewModel;

                if (campground != null)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // ReservePage opens modally with the campground id and an empty second
                        // argument.
                        await (Xamarin.Forms.Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushModalAsync(new ReservePage(campground.CampgroundID, ""));
                    });
                }
            }
        }
    }
}
