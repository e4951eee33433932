/*
 * A campground card that turns taps on its favorite, book and navigate buttons, and on the card
 * frame itself, into app actions. Each handler reads the CampgroundListItemViewModel from the
 * tapped element's BindingContext and does nothing if it is absent. A hosting page can take over
 * an action by subscribing to the matching async or sync event. When no handler is subscribed, the
 * navigate and card-tap handlers push their own page onto the Detail of the FlyoutPage that is the
 * app's MainPage. IsMapPage moves the content block between grid rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Plugin.FirebaseCrashlytics;
using Rg.Plugins.Popup.Extensions;
using Stormlion.PhotoBrowser;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCampgroundCard : ContentView {
        private bool _isBusy = false;
        /// <summary>
        /// Resolved once in the constructor and used only by the favorite handler to send analytics
        /// events.
        /// </summary>
        private IEventTracker _eventTracker;
        #region Bindable Properties
        /// <summary>
        /// Two-way bindable flag whose change callback moves CampgroundContent to a new grid row.
        /// </summary>
        public static readonly BindableProperty IsMapPageProperty =
            BindableProperty.Create("IsMapPage", typeof(bool), typeof(HomeCampgroundCard), default(bool), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsMapPagePropertyChanged);

        public bool IsMapPage {
            get { return (bool)GetValue(IsMapPageProperty); }
            set { SetValue(IsMapPageProperty, value); }
        }
        private static void IsMapPagePropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            HomeCampgroundCard currentControl = (HomeCampgroundCard)bindable;
            // True places the content at row 1 spanning 4 rows, leaving row 0 outside it. False
            // places it at row 0 spanning all 5 rows.
            if (((bool)newValue)) {
                //Used for when we want to hide the campground name
                Grid.SetRow(currentControl.CampgroundContent, 1);
                Grid.SetRowSpan(currentControl.CampgroundContent, 4);
            }
            else {
                Grid.SetRow(currentControl.CampgroundContent, 0);
                Grid.SetRowSpan(currentControl.CampgroundContent, 5);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The async delegate shape lets the card await a subscriber before it continues.
        /// </summary>
        public delegate void Button_Clicked(object sender, EventArgs e);
        public delegate Task Button_ClickedAsync(object sender, EventArgs e);

        /// <summary>
        /// For each action the async event takes precedence. When it has subscribers the sync event
        /// is not raised.
        /// </summary>
        public event Button_ClickedAsync NavigateClickedAsync;
        public event Button_ClickedAsync FavoriteClickedAsync;
        public event Button_ClickedAsync CardClickedAsync;
        public event Button_Clicked NavigateClicked;
        public event Button_Clicked FavoriteClicked;
        #endregion

        public HomeCampgroundCard() {
            InitializeComponent();
            _eventTracker = DependencyService.Get<IEventTracker>();
            // Bindings have not been applied yet, so IsMapPage is still false here. In practice
            // the accessible-font flag alone selects the full 5-row layout.
            if(!IsMapPage && Helpers.AccessibilityHelper.HasAccessibleFontSizes) {
                Grid.SetRow(CampgroundContent, 0);
                Grid.SetRowSpan(CampgroundContent, 5);
            }
        }
        /// <summary>
        /// Toggles the favorite in this order: read the user ID, remove or add the favorite, send
        /// the analytics event, flip IsFavorite, sync favorites for the user, then notify
        /// subscribers.
        /// </summary>
        private async void btnFavorite_Clicked(object sender, System.EventArgs e) {
            var btn = sender as Button;
            if (btn != null) {
                CampgroundListItemViewModel item = btn.BindingContext as CampgroundListItemViewModel;
                if (item != null && RenvedorApp.Current.Preferences != null) {
                    string userID = await RenvedorApp.Current.Preferences.LoggedInUserID();
                    // The current IsFavorite value decides the direction. For example, true leads
                    // to a delete and an "unfavorited" event.
                    if (item.IsFavorite) {
                        await RenvedorApp.Current.Preferences.DeleteFavoriteCampgroundAsync(item.CampgroundID);
                        _eventTracker.SendEvent("campground_unfavorited", new Dictionary<string, string> {
                            { "campground_id", item.CampgroundID.ToString() },
                            { "user_id", userID }
                        });
                    }
                    else {
                        await RenvedorApp.Current.Preferences.AddFavoriteCampgroundAsync(item.CampgroundID);
                        _eventTracker.SendEvent("campground_favorited", new Dictionary<string, string> {
                            { "campground_id", item.CampgroundID.ToString() },
                            { "user_id", userID }
                        });
                    }
                    // The flag is flipped only after the store call and the event. If an awaited
                    // call throws, the flag keeps its old value.
                    item.IsFavorite = !item.IsFavorite;
                    var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                    var contentProfile = RenvedorApp.Current.GetContentProfile();
                    AccountsBLL bll = new AccountsBLL(deviceProfile, contentProfile);
                    await bll.SyncFavoriteCampgrounds(userID);
                    // Subscribers receive the view model item as sender, not the button.
                    if (FavoriteClickedAsync != null) {
                        await FavoriteClickedAsync(item, e);
                    } else if (FavoriteClicked != null) {
                        FavoriteClicked(item, e);
                    }
                }
            }
        }

        private void btnBook_Clicked(object sender, EventArgs e) {
            var btn = sender as Button;
            if (btn != null) {
                CampgroundListItemViewModel item = btn.BindingContext as CampgroundListItemViewModel;
                // The reservation page opens only when the card's Navigation modal stack is empty.
                // Otherwise the tap is ignored.
                if (item != null && Navigation.ModalStack.Count == 0) {
                    MainThread.BeginInvokeOnMainThread(async () => {
                        // Reservation opens modally on the flyout's Detail page, passing the
                        // campground ID and an empty string.
                        await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushModalAsync(new Campground.ReservePage(item.CampgroundID, ""));
                    });
                }
            }
        }

        private void btnNavigate_Clicked(object sender, EventArgs e) {
            var btn = sender as Button;
            if(btn != null) {
                var item = btn.BindingContext as CampgroundListItemViewModel;
                if(item != null && Navigation.ModalStack.Count == 0) {
                    MainThread.BeginInvokeOnMainThread(async () => {
                        // Unlike the favorite events, subscribers here receive the campground ID
                        // as sender.
                        if (NavigateClickedAsync != null) {
                            await NavigateClickedAsync(item.CampgroundID, e);
                        } else if (NavigateClicked != null) {
                            NavigateClicked(item.CampgroundID, e);
                        } else {
                            // With no subscribers, the card itself pushes the map page for this
                            // campground.
                            await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Default.MapPage(item.CampgroundID));
                        }
                    });
                }
            }
        }

        private void NavigateToCLP_Tapped(object sender, System.EventArgs e) {
            MainThread.BeginInvokeOnMainThread(async () => {
                // The whole card is disabled while the tap is handled, so repeated taps cannot
                // start a second navigation before the first await finishes.
                this.fHomeCampgroundCard.IsEnabled = false;
            var frame = sender as Frame;
            if(frame != null) {
                    var item = frame.BindingContext as CampgroundListItemViewModel;
                    if (item != null) {
                        if (CardClickedAsync != null) {
                            // Subscribers receive the campground ID as sender. Without them, the
                            // campground's home page is pushed.
                            await CardClickedAsync(item.CampgroundID, e);
                        } else {
                            await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Campground.HomePage(item.CampgroundID));
                        }
                    }
            } 
            this.fHomeCampgroundCard.IsEnabled = true;
            });
        }
    }
}
