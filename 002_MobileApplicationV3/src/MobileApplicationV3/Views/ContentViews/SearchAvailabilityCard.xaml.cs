/*
 * Card for one campground search result. Every handler reads the CampgroundListItemViewModel from
 * the BindingContext of the button or frame that raised it, and does nothing if the sender or its
 * context is of another type. Favoriting stores the change through Preferences, logs an analytics
 * event, syncs favorites, then tells the host. Navigate and card taps first offer the campground
 * ID to a host event and push a page on the flyout's Detail stack only if no host subscribes.
 * IsMapPage moves CampgroundContent between two grid layouts.
 */
using System;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.Campground;
namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAvailabilityCard : ContentView
    {

        /// <summary>
        /// Resolved once in the constructor and used only by the favorite handler to send analytics
        /// events.
        /// </summary>
        private IEventTracker _eventTracker;
        /// <summary>
        /// Each handler raises at most one event: an async subscriber wins over the matching
        /// synchronous event. Navigate and card events receive the CampgroundID, while favorite
        /// events receive the whole view model.
        /// </summary>
        public event Button_ClickedAsync NavigateClickedAsync;
        public event Button_ClickedAsync FavoriteClickedAsync;
        public event Button_ClickedAsync CardClickedAsync;

        public event Button_Clicked NavigateClicked;
        public event Button_Clicked FavoriteClicked;
        public bool IsMapPage { get => (bool)GetValue(IsMapPageProperty); set => SetValue(IsMapPageProperty, value); }
        /// <summary>
        /// Switches between two layouts. On a map page the content starts at row 1 and spans 4
        /// rows, so it ends at row 4 and leaves row 0 free. Otherwise it starts at row 0 and spans
        /// 5 rows, covering rows 0 to 4.
        /// </summary>
        private static void IsMapPagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var card = (SearchAvailabilityCard)bindable;

            if ((bool)newValue)
            {
                Grid.SetRow(card.CampgroundContent, 1);
                Grid.SetRowSpan(card.CampgroundContent, 4);
            }
            else
            {
                Grid.SetRow(card.CampgroundContent, 0);
                Grid.SetRowSpan(card.CampgroundContent, 5);
            }

        }

        public SearchAvailabilityCard()
        {
            InitializeComponent();
            _eventTracker = DependencyService.Get<IEventTracker>();
            // Runs once at construction, so it sees IsMapPage as it stands before a parent sets
            // it. Any later change is handled by IsMapPagePropertyChanged.
            if (!IsMapPage && AccessibilityHelper.HasAccessibleFontSizes)
            {
                Grid.SetRow(CampgroundContent, 0);
                Grid.SetRowSpan(CampgroundContent, 5);
            }
        }

        private async void btnFavorite_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {

                var campground = btn.BindingContext as CampgroundListItemViewModel;

                if (campground != null)
                {
                    // With no Preferences the tap does nothing: no toggle, no event and no host
                    // notification.
                    if (RenvedorApp.Current.Preferences != null)
                    {
                        string userID = await RenvedorApp.Current.Preferences.LoggedInUserID();
                        // The flag is read before it is flipped, so it picks the action. A
                        // favorite (true) is deleted and logged as unfavorited, then becomes
                        // false.
                        if (campground.IsFavorite)
                        {
                            await RenvedorApp.Current.Preferences.DeleteFavoriteCampgroundAsync(campground.CampgroundID);
                            _eventTracker.SendEvent("campground_unfavorited", new Dictionary<string, string>(){
                                     {"campground_id", campground.CampgroundID.ToString() },
                                     {"user_id", userID }
                            });
                        }
                        else
                        {
                            await RenvedorApp.Current.Preferences.AddFavoriteCampgroundAsync(campground.CampgroundID);
                            _eventTracker.SendEvent("campground_favorited", new Dictionary<string, string>(){
                                     {"campground_id", campground.CampgroundID.ToString() },
                                     {"user_id", userID }
                            });
                        }
                        // The flag flips only after the add or delete call has completed.
                        campground.IsFavorite = !campground.IsFavorite;
                        var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                        var contentProfile = RenvedorApp.Current.GetContentProfile();
                        var blServices = new AccountsBLL(deviceProfile, contentProfile);
                        // Runs after the local change and before the host is notified, so the host
                        // sees the synced state.
                        await blServices.SyncFavoriteCampgrounds(userID);
                        // The host receives the view model with IsFavorite already updated.
                        if (FavoriteClickedAsync != null)
                        {
                            await FavoriteClickedAsync(campground, e);
                        }
                        else if (FavoriteClicked != null)
                        {
                            FavoriteClicked(campground, e);
                        }
                    }
                }

            }
        }

        private void btnBook_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                var campground = btn.BindingContext as CampgroundListItemViewModel;
                if (campground != null)
                {
                    // Booking has no host event. It always pushes ReservePage modally with an
                    // empty second argument, on the Detail stack of a MainPage cast to FlyoutPage.
                    MainThread.BeginInvokeOnMainThread(async () => await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushModalAsync(new ReservePage(campground.CampgroundID, "")));
                }
            }
        }
        private async void btnNavigate_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                var campground = btn.BindingContext as CampgroundListItemViewModel;
                if (campground != null)
                {
                    if (NavigateClickedAsync != null)
                    {
                        await NavigateClickedAsync(campground.CampgroundID, e);
                    }
                    else if (NavigateClicked != null)
                    {
                        NavigateClicked(campground.CampgroundID, e);
                    }
                    else
                    {
                        // Default used only when neither navigate event has a subscriber.
                        MainThread.BeginInvokeOnMainThread(async () => await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MapPage(campground.CampgroundID)));
                    }
                }
            }
        }
        private async void NavigateToCLP_Tapped(object sender, EventArgs e)
        {
            // Disabling the card blocks repeat taps while one is handled. With CardClickedAsync,
            // re-enabling waits for the host. In the fallback the push is only queued, so the card
            // is re-enabled at once.
            fHomeCampgroundCard.IsEnabled = false;
            if (sender is Frame frame)
            {
                var campground = frame.BindingContext as CampgroundListItemViewModel;
                if (campground != null)
                {
                    if (CardClickedAsync != null)
                    {
                        await CardClickedAsync(campground.CampgroundID, e);
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Campground.HomePage(campground.CampgroundID));
                        });
                    }
                }
            }
            fHomeCampgroundCard.IsEnabled = true;
        }
    }
}
