/*
 * Loads one campground and shows its amenities as two lists. Each time the page appears it resets
 * the campground and both lists, then starts an unawaited load and logs a page-load analytics
 * event for the logged-in user. The load fetches the campground and builds the common list from
 * individual amenity fields, then the additional list from an item collection. Each non-empty list
 * is bound to its layout on the main thread. Disappearing raises OnClosed, and the share button
 * sends a link built from the loaded campground's alias.
 */
namespace Renvedor.MobileApplicationV3.Views.Campground {
    using System;
    using System.Threading.Tasks;
    using Renvedor.MobileApplicationV3.Helpers;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AmenitiesPage : global::Xamarin.Forms.ContentPage {
        /// <summary>
        /// Set once by the constructor and reused on every appearance, so each visit reloads the
        /// same campground.
        /// </summary>
        private int _campgroundId;
        /// <summary>
        /// Null until OnAppearing first runs, which Share_Clicked checks for; after that it holds
        /// an empty campground until the fetch replaces it.
        /// </summary>
        private Renvedor.MobileApplicationV3.Models.Campground _campground;
        /// <summary>
        /// Recreated on every appearance so repeat visits start from an empty list instead of
        /// adding to the previous one; filled on a thread-pool thread and bound on the main thread.
        /// </summary>
        private System.Collections.Generic.List<Renvedor.MobileApplicationV3.ViewModels.AmenityViewModel> _commonAmenityItems;
        private System.Collections.Generic.List<Renvedor.MobileApplicationV3.ViewModels.AmenityViewModel> _additionalAmenityItems;
        private Renvedor.MobileApplicationV3.Models.IEventTracker _eventTracker;
        
        /// <summary>
        /// Raised from OnDisappearing with EventArgs.Empty as its argument; that override can run
        /// more than once during the page's life.
        /// </summary>
        public event EventHandler<object> OnClosed;

        protected override void OnDisappearing()
        {
            OnClosed?.Invoke(this, EventArgs.Empty);
        }

        public AmenitiesPage(
            int campgroundId)
        {
            // Must run before anything touches the named layout elements, which the load later
            // binds and shows.
            this.InitializeComponent();

            _campgroundId = campgroundId;
            _eventTracker = DependencyService.Get<Models.IEventTracker>();
        }

        protected override async void OnAppearing()
        {
            // Replaced before the load starts, so until the fetch finishes the page works with an
            // empty campground rather than the previous one.
            _campground = new Models.Campground();

            _commonAmenityItems = new System.Collections.Generic.List<Renvedor.MobileApplicationV3.ViewModels.AmenityViewModel>();
            _additionalAmenityItems = new System.Collections.Generic.List<Renvedor.MobileApplicationV3.ViewModels.AmenityViewModel>();
            // Not awaited, so the analytics event below is logged without waiting for the
            // campground fetch.
            DefaultDataBindAsync(_campgroundId).FireAndForgetSafeAsync(null);

            // For this class the name is "campground_AmenitiesPage".
            var screenName = $"campground_{this.GetType().Name}";
            // ConfigureAwait(false) lets the rest of this method continue off the main thread; it
            // touches no UI after this point.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user id is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(screenName, null, userId ?? "");
        }

        /// <summary>
        /// Builds the common list before the additional list, in order, since both read the fetched
        /// campground. Any exception, including a null campground or amenity data, is swallowed,
        /// and the sections whose lists were not bound are not made visible.
        /// </summary>
        private async System.Threading.Tasks.Task DefaultDataBindAsync(int campgroundId)
        {
            try
            {
                _campground = await new Models.CampgroundsBLL(RenvedorApp.Current.GetContentProfile()).GetCampgroundAsync(campgroundId, true);

                await GetCommonAmenitiesAsync();
                await GetAdditionalAmenitiesAsync();

                // An empty list leaves its heading, divider and layout hidden.
                if (_commonAmenityItems.Count > 0)
                {
                    // The awaits above may leave this code on a background thread, so the binding
                    // and visibility changes are posted to the main thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        BindableLayout.SetItemsSource(slCommonAmenities, _commonAmenityItems);
                        bvAmenities.IsVisible = true;
                        lAmenities.IsVisible = true;
                    });
                }

                if (_additionalAmenityItems.Count > 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        lAdditionalAmenities.IsVisible = true;
                        bvAdditional.IsVisible = true;

                        BindableLayout.SetItemsSource(slAdditionalAmenities, _additionalAmenityItems);
                    });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each entry in the campground's amenity items becomes a view model with no value text and
        /// the "red_bullet" image, in the collection's order.
        /// </summary>
        private async System.Threading.Tasks.Task GetAdditionalAmenitiesAsync()
        {
            await Task.Run(() =>
            {
                foreach (var additionalAmenity in _campground.CampgroundAmenities.Items)
                {
                    _additionalAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(additionalAmenity.Item, null, "red_bullet"));
                }
            });
        }

        /// <summary>
        /// Uses Convert.ToBoolean to decide whether each amenity is present; for a numeric field,
        /// zero means absent and any other value means present. Items are added in the order of
        /// these checks, which is the order they appear on screen.
        /// </summary>
        private async System.Threading.Tasks.Task GetCommonAmenitiesAsync()
        {
            await Task.Run(() =>
            {
                // MAX AMP
                if (Convert.ToBoolean(_campground.CampgroundAmenities.MaxAmp))
                {

                    // The raw value is shown as is, so a value of 50 displays as "50".
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        "Max Amp",
                        _campground.CampgroundAmenities.MaxAmp.ToString(),
                        "icon_maxamp"));
                }

                // MAX LENGTH
                if (Convert.ToBoolean(_campground.CampgroundAmenities.MaxLength))
                {

                    // A foot mark is appended, so 45 displays as "45'".
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        "Max Length",
                        _campground.CampgroundAmenities.MaxLength.ToString() + "'",
                        "icon_maxlength"));
                }

                //WIRELESS INTERNET
                if (Convert.ToBoolean(_campground.CampgroundAmenities.WirelessInternet))
                {

                    // The suffix "($)" is added only when the field equals AMENITY_CHARGE.
                    // Otherwise the label keeps a trailing space, as in "Wi-Fi ".
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Wi-Fi {(_campground.CampgroundAmenities.WirelessInternet == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_wirelessinternet"));
                }

                //CABLE TV
                if (Convert.ToBoolean(_campground.CampgroundAmenities.CableTv))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Cable TV {(_campground.CampgroundAmenities.CableTv == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_cabletv"));
                }



                //POOL
                if (Convert.ToBoolean(_campground.CampgroundAmenities.Pool))
                {
                    // With open and close dates of June 1 and September 15, this gives "(6/1 -
                    // 9/15)". The "/" in the format is the current culture's date separator.
                    var openText = _campground.CampgroundAmenities.PoolOpenAllYear ? "(Open Year-Round)" :
                        $"({_campground.CampgroundAmenities.PoolOpenDate.ToString("M/d")} - {_campground.CampgroundAmenities.PoolCloseDate.ToString("M/d")})";
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Pool {openText}",
                        null,
                        "icon_pool"));
                }

                //HOT TUB/SAUNA
                if (Convert.ToBoolean(_campground.CampgroundAmenities.HotTubSauna))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Hot Tub / Sauna {(_campground.CampgroundAmenities.HotTubSauna == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_hottubsauna"));
                }

                // SNACKBAR FOODS
                if (Convert.ToBoolean(_campground.CampgroundAmenities.SnackbarFood))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Snack Bar {(_campground.CampgroundAmenities.SnackbarFood == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_snackbar"));
                }

                //LP GAS
                if (Convert.ToBoolean(_campground.CampgroundAmenities.LpGas))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Propane {(_campground.CampgroundAmenities.LpGas == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_lpgas"));
                }

                // KAMPING KITCHEN
                if (Convert.ToBoolean(_campground.CampgroundAmenities.KampingKitchen))
                {

                    // Shown without a charge marker, whatever nonzero value the field holds.
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Kamping Kitchen",
                        null,
                        "icon_kitchen"));
                }

                // FISHING
                if (Convert.ToBoolean(_campground.CampgroundAmenities.Fishing))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Fishing {(_campground.CampgroundAmenities.Fishing == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_fishing"));
                }

                // MINI-GOLF
                if (Convert.ToBoolean(_campground.CampgroundAmenities.MiniGolf))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Mini Golf {(_campground.CampgroundAmenities.MiniGolf == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_minigolf"));
                }

                // FIREWOOD
                if (Convert.ToBoolean(_campground.CampgroundAmenities.Firewood))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Firewood {(_campground.CampgroundAmenities.Firewood == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_firewood"));
                }

                // PAVILION
                if (Convert.ToBoolean(_campground.CampgroundAmenities.Pavilion))
                {

                    // Like the kitchen entry, this has no charge marker.
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Pavilion",
                        null,
                        "icon_pavilion"));
                }

                // BICYCLE RENTALS
                if (Convert.ToBoolean(_campground.CampgroundAmenities.BicycleRentals))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Bike Rentals {(_campground.CampgroundAmenities.BicycleRentals == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_bicyclerentals"));
                }

                // TOURS / SHUTTLE
                if (Convert.ToBoolean(_campground.CampgroundAmenities.ToursShuttle))
                {

                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"Tour Shuttle {(_campground.CampgroundAmenities.ToursShuttle == Models.Amenities.AMENITY_CHARGE ? "($)" : "")}",
                        null,
                        "icon_shuttle"));
                }

                // DOG PARK
                if (Convert.ToBoolean(_campground.CampgroundAmenities.DogPark))
                {

                    // Fixed label with no charge marker.
                    _commonAmenityItems.Add(Models.Factories.AmenityViewModelFactory.Construct(
                        $"KampK9®",
                        null,
                        "icon_dogpark"));
                }
            });
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            // Only guards the period before the first appearance. After that, sharing uses
            // whatever campground is loaded at that moment, even the empty placeholder.
            if (_campground == null)
                return;
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = $"{Models.AppSettings.BaseImageUrl}/campgrounds/{_campground.Alias}/amenities/"
            });
        }
    }
}
