/*
 * Loads a campground reservation site into a web view, either from a relative reservation path or
 * from a campground id looked up through CampgroundsBLL. Each constructor stores the auth token as
 * a cookie and starts binding without awaiting it. The binding builds the URL and, for an
 * authenticated user, wraps it as the encoded ReturnUrl of the external login URL. It then sets
 * the web view on the main thread and subscribes navigation handlers that show and hide the
 * loading bar. The flag _isBusy keeps the back, forward and hardware back actions from
 * overlapping, and closing refreshes account details when the last refresh is more than five
 * minutes old.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using System.Web;
using Renvedor.MobileApplicationV3.Helpers;
using FFImageLoading.Forms;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservePage : ContentPage
    {
        /// <summary>
        /// Lets the loading animation and the page-load analytics event run only on the first
        /// OnAppearing, not when the user returns to the page.
        /// </summary>
        private bool _hasLoaded;
        /// <summary>
        /// Shared by OnBackButtonClicked, OnForwardButtonClicked and OnBackButtonPressed; each sets
        /// and clears it inside its main-thread lambda.
        /// </summary>
        private bool _isBusy;
        private IEventTracker _eventTracker;
        private Models.Campground _campground { get; set; }

        public ReservePage(string reservationUrl, string campgroundName)
        {
            InitializeComponent();
            // The returned task is not awaited, so the cookie is added while the binding started
            // below is already running.
            SetAuthCookie();
            _eventTracker = DependencyService.Get<IEventTracker>();
            // The constructor returns before the URL is set; exceptions inside the binding are
            // caught by its own try/catch, which shows an alert.
            DefaultDataBindAsync(reservationUrl, campgroundName).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The default empty hotDealCode skips the code and id query parameters.
        /// </summary>
        public ReservePage(int campgroundId, string hotDealCode = "")
        {
            InitializeComponent();
            SetAuthCookie();
            _eventTracker = DependencyService.Get<IEventTracker>();
            DefaultDataBindAsync(campgroundId, hotDealCode).FireAndForgetSafeAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_hasLoaded)
            {
                // The animation widens the bar from 1 to 500 over 1500 ms at 16 ms per frame; the
                // repeat callback always returns true, so it loops until the bar is hidden.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    LoadingIndicator.IsVisible = true;
                    Animation progressAnimation = new Animation(d =>
                    {
                        LoadingIndicator.WidthRequest = d;
                    }, 1, 500, Easing.SinInOut);

                    progressAnimation.Commit(LoadingIndicator, "ProgressAnimation", 16, 1500, Easing.SinIn, null, () => true);
                });
                // For this page the event name is "campground_ReservePage".
                var loadEvent = $"campground_{GetType().Name}";

                // Because of ConfigureAwait(false), the remaining lines may run off the main
                // thread; they touch no UI. A null user id is sent as an empty string.
                var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
                AnalyticsHelper.AddPageLoadEvent(loadEvent, null, userId ?? "");
                
                _hasLoaded = true;
            }
        }

        /// <summary>
        /// The path is appended to ReserveBaseUrl and later parameters start with '&amp;', so the
        /// path must already carry a query string for the result to be well formed.
        /// </summary>
        private async Task DefaultDataBindAsync(string reservationUrl, string campgroundName)
        {
            try
            {
                var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);

                // An empty token is normalized so webView.AuthToken is never set to null.
                if (string.IsNullOrEmpty(authToken))
                {
                    authToken = string.Empty;
                }
                var contentProfile = RenvedorApp.Current.GetContentProfile();
                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                reservationUrl = AppSettings.ReserveBaseUrl + reservationUrl; 
                if (await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile))
                {

                    var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile);

                    // Rewards parameters are added only when the account and its primary
                    // information both exist.
                    if (user != null && user.CurrentRewardsAccount != null && user.CurrentRewardsAccount.PrimaryInformation != null)
                    {
                        var accountNumber = user.CurrentRewardsAccount.AccountNumber;
                        var postalCode = user.CurrentRewardsAccount.PrimaryInformation.PostalCode;
                        reservationUrl = reservationUrl + $"&vkr={accountNumber}&vkrpostalcode={postalCode}";
                    }

                    var url = AppSettings.ExternalLoginUrl;
                    // An authenticated user goes through the external login first, for example
                    // ExternalLoginUrl&ReturnUrl=<encoded base+path&vkr=…>. In this overload only
                    // the unauthenticated branch adds the utm parameters.
                    reservationUrl = url + "&ReturnUrl=" + HttpUtility.UrlEncode(reservationUrl);
                }
                else
                {
                    reservationUrl = reservationUrl + "&utm_source=app&utm_medium=" + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "android") + "&utm_campaign=app%20referral";
                }

                // Continuations may run on a background thread after ConfigureAwait(false), so the
                // web view is updated on the main thread. The handlers are subscribed only here,
                // after the Source is set.
                MainThread.BeginInvokeOnMainThread(() =>
                    {
                        TitleLabel.Text = campgroundName;
                        webView.AuthToken = authToken;
                        webView.Source = reservationUrl;
                        webView.Navigating += WebView_Navigating;
                        webView.Navigated += WebView_Navigated;
                    });

            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The exception message is prefixed to the fixed apology text.
                    RenvedorApp.Current.MessageManager.ShortAlert(ex.Message + " Sorry, there was an error trying to book this campground.");
                });
            }
        }
        private async Task DefaultDataBindAsync(int campgroundId, string hotDealCode)
        {
            try
            {
                var contentProfile = RenvedorApp.Current.GetContentProfile();
                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();

                var cBLL = new CampgroundsBLL(contentProfile);
                // A null result leads to the alert branch below instead of loading the web view.
                _campground = await cBLL.GetCampgroundAsync(campgroundId, false).ConfigureAwait(false);

                var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);

                if (string.IsNullOrEmpty(authToken))
                {
                    authToken = string.Empty;
                }

                if (_campground != null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        TitleLabel.Text = _campground.Name;
                    });

                    // This yields, for example,
                    // ReserveBaseUrl/campgrounds/{alias}/reserve/?mode=ios, where the mode comes
                    // from Device.RuntimePlatform.
                    string url = string.Format(AppSettings.ReserveBaseUrl + "/campgrounds/{0}/reserve/?mode={1}", _campground.Alias, Device.RuntimePlatform == Device.iOS ? "ios" : "android");

                    if (!string.IsNullOrWhiteSpace(hotDealCode))
                    {
                        // The id parameter is appended with an empty value.
                        url = url + $"&code={hotDealCode}&id=";
                    }
                    if (await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile))
                    {

                        var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile);

                        if (user != null && user.CurrentRewardsAccount != null && user.CurrentRewardsAccount.PrimaryInformation != null)
                        {
                            var accountNumber = user.CurrentRewardsAccount.AccountNumber;
                            var postalCode = user.CurrentRewardsAccount.PrimaryInformation.PostalCode;
                            url = url + $"&vkr={accountNumber}&vkrpostalcode={postalCode}";
                        }

                        var ssoUrl = AppSettings.ExternalLoginUrl;
                        // Here the utm parameters go inside the encoded return URL and only for
                        // authenticated users. The unauthenticated URL in this overload carries
                        // none.
                        url = ssoUrl + "&ReturnUrl=" + HttpUtility.UrlEncode(url + "&utm_source=app&utm_medium=" + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "android") + "&utm_campaign=app%20referral");
                    }

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        webView.AuthToken = authToken;
                        webView.Source = url;
                        webView.Navigating += WebView_Navigating;
                        webView.Navigated += WebView_Navigated;
                    });
                    return;
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error trying to book this campground.");
                    });
                    return;
                }
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    RenvedorApp.Current.MessageManager.ShortAlert(ex.Message + " Sorry, there was an error trying to book this campground.");
                });
            }
        }


        private void RefreshNavigationButtons()
        {
        }

        #region Event Handlers         
        /// <summary>
        /// Hides the loading bar when any navigation in the web view completes.
        /// </summary>
        private void WebView_Navigated(object sender, Models.Controls.CookieNavigationEventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(() =>
                {                
                    LoadingIndicator.IsVisible = false;
                    RefreshNavigationButtons();
                });
        }

        /// <summary>
        /// Shows the loading bar again at the start of each navigation, including links followed
        /// inside the site.
        /// </summary>
        private void WebView_Navigating(object sender, Models.Controls.CookieNavigationEventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(() =>
                {               
                    LoadingIndicator.IsVisible = true;
                });
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Steps back through the web history first and closes the modal only when there is no
        /// history left. _isBusy stays set across the PopModalAsync await.
        /// </summary>
        void OnBackButtonClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!_isBusy)
                {
                    _isBusy = true;
                    // Navigate backwards
                    if (webView.CanGoBack)
                    {
                        webView.GoBack();
                    }
                    else
                    {
                        await Navigation.PopModalAsync();
                    }
                    _isBusy = false;
                }
            });

        }

        /// <summary>
        /// Does nothing when there is no forward history.
        /// </summary>
        void OnForwardButtonClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!_isBusy)
                    {
                        _isBusy = true;
                        // Navigate forwards
                        if (webView.CanGoForward)
                        {
                            webView.GoForward();
                        }
                        _isBusy = false;
                    }
                });
        }

        /// <summary>
        /// Returning true consumes the hardware back press at once. The confirmation dialog runs
        /// afterwards on the main thread, and the page is popped only on "Yes".
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!_isBusy)
                {
                    _isBusy = true;
                    if (await DisplayAlert("Alert", "Are you sure you want to exit the reservation process?", "Yes", "No"))
                    {
                        await Navigation.PopModalAsync();
                    }
                    _isBusy = false;

                }
            });

            return true;
        }
        #endregion

        /// <summary>
        /// Adds a cookie named Auth_Token with path "/" to the shared AppCookies container for
        /// CookieUrl. Nothing is added when no token is stored.
        /// </summary>
        async Task SetAuthCookie()
        {
            var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);

            if (!string.IsNullOrEmpty(authToken))
            {
                var authCookie = new System.Net.Cookie("Auth_Token", authToken, "/");
                AppCookies.CookieContainer.Add(new Uri(AppSettings.CookieUrl), authCookie);
            }
        }

        async void OnClosedTapped(object sender, EventArgs e)
        {
            try
            {
                var lastUpdate = await RenvedorApp.Current.Preferences.DateTimeLastAccountUpdate();
                // For example, if the last update was at 10:00 and it is now 10:07, the cutoff is
                // 10:02, so the refresh runs.
                var updateTimeOut = DateTime.Now.AddMinutes(-5);
                if (lastUpdate < updateTimeOut)
                {
                    var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                    var contentProfile = RenvedorApp.Current.GetContentProfile();
                    var isAuthenticated = await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile).ConfigureAwait(false);
                    if (isAuthenticated)
                    {
                        var accountsBLL = new AccountsBLL(deviceProfile, contentProfile);
                        var userId = await RenvedorApp.Current.Preferences.LoggedInUserID();
                        var authToken = await RenvedorApp.Current.Preferences.AuthToken();
                        var expiration = await RenvedorApp.Current.Preferences.AuthTokenExpires();
                        await accountsBLL.UpdateAccountDetailsAsync(userId, authToken, expiration).ConfigureAwait(false);
                        // The timestamp is stored only after a successful update, so a failed
                        // update is tried again on the next close.
                        await RenvedorApp.Current.Preferences.DateTimeLastAccountUpdate(DateTime.Now);
                    }
                }
            }
            catch { }

            // Any failure during the refresh is swallowed by the empty catch, so the page still
            // closes. The pop happens only when a modal is on the stack.
            MainThread.BeginInvokeOnMainThread(async () =>
                {
                    if (Navigation.ModalStack.Count > 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                });
        }
    }
}
