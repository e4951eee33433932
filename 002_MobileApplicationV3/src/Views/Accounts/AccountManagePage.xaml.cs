/*
 * Shows the account management web page in a web view and keeps the stored account details in step
 * with it. A constructor builds the page and copies the saved auth token into the shared cookie
 * container, optionally keeping a deep-link URL to open instead of the default account URL. On
 * first appearance the page starts a looping loading bar, binds the web view in the background and
 * logs a page-load event. The navigation handlers show and hide that bar. Leaving the page
 * refreshes the account details for an authenticated user and raises OnDataUpdated, while the
 * close button and the confirmed back button pop the modal page, guarded by _isBusy.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Controls;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Services;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountManagePage : ContentPage
    {
        /// <summary>
        /// Starts with an empty delegate, so raising it works even when nothing has subscribed.
        /// </summary>
        public event EventHandler<UpdatingEventArgs> OnDataUpdated = delegate { };
        /// <summary>
        /// When null, DefaultDataBindAsync falls back to AppSettings.AccountManageUrl.
        /// </summary>
        private string _deepLinkUrl;
        /// <summary>
        /// Set at the end of the first OnAppearing so that returning to the page does not rebind
        /// the web view or log the page load again.
        /// </summary>
        private bool _hasLoaded;
        /// <summary>
        /// Stops the close button and the back button from popping the modal page twice.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Create the default Account Manage Page
        /// </summary>
        public AccountManagePage()
        {
            InitializeComponent();
            // The returned task is not awaited, so construction finishes before the cookie is
            // added.
            SetAuthCookie();
        }

        /// <summary>
        /// Creat the page with a url to switch to (example: renvedor://xkcd/manage/upgrade)
        /// </summary>
        /// <param name="url"></param>
        public AccountManagePage(string url)
        {
            // On Android the app window resizes when the soft keyboard opens, so web form fields
            // stay visible above it.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            }

            InitializeComponent();
            _deepLinkUrl = url;
            SetAuthCookie();
        }

        private async Task SetAuthCookie()
        {
            var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);
            // The cookie is added only when a token is stored; otherwise the container is left
            // unchanged.
            if (!string.IsNullOrEmpty(authToken))
            {
                var cookie = new Cookie("Auth_Token", authToken, "/");
                AppCookies.CookieContainer.Add(new Uri(AppSettings.CookieUrl), cookie);
            }
        }

        protected override async void OnAppearing()
        {
            if (!_hasLoaded)
            {
                // Binding runs in the background while the loading bar starts, so appearance is
                // not held up by the token lookup.
                DefaultDataBindAsync().FireAndForgetSafeAsync();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    LoadingIndicator.IsVisible = true;
                    // The bar's width eases from 1 to 500 on each 1500 ms pass, with a frame every
                    // 16 ms.
                    var animation = new Animation(
                        (d) =>
                        {
                            LoadingIndicator.WidthRequest = d;
                        },
                    start: 1,
                    end: 500,
                    easing: Easing.SinInOut);

                    animation.Commit(
                        owner: LoadingIndicator,
                        name: "ProgressAnimation",
                        rate: 16,
                        length: 1500,
                        easing: Easing.SinIn,
                        finished: null,
                        repeat: () => true);
                });

                var screenClass = "account_" + GetType().Name;
                // A missing user ID is logged as an empty string.
                var userId = (await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false)) ?? "";
                AnalyticsHelper.AddPageLoadEvent(screenClass, null, userId);
                _hasLoaded = true;
            }
        }

        protected override async void OnDisappearing()
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            // Account details are refreshed only for an authenticated user, and the event is
            // raised only after that update completes.
            if (await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile).ConfigureAwait(false))
            {
                var bll = new AccountsBLL(deviceProfile, contentProfile);
                var userId = await RenvedorApp.Current.Preferences.LoggedInUserID();
                var authToken = await RenvedorApp.Current.Preferences.AuthToken();
                var authExpireDate = await RenvedorApp.Current.Preferences.AuthTokenExpires();
                await bll.UpdateAccountDetailsAsync(userId, authToken, authExpireDate).ConfigureAwait(false);
                OnDataUpdated?.Invoke(this, new UpdatingEventArgs { Message = "Data Updated", Success = true });
            }
        }
        private async Task DefaultDataBindAsync()
        {
            try
            {
                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                // Without a connection the user sees a short alert and the web view is left
                // unbound.
                if (!deviceProfile.HasConnection)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert(AppResources._internet_connection_required);
                    });
                    return;
                }

                var token = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);
                var authToken = token;
                // A null token becomes empty, so the web view always gets a non-null AuthToken.
                if (string.IsNullOrEmpty(authToken))
                {
                    authToken = string.Empty;
                }

                var url = _deepLinkUrl ?? (AppSettings.AccountManageUrl);

                // Changes to the web view and the labels are made on the main thread because this
                // method continues off it after ConfigureAwait(false).
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    TitleLabel.Text = AppResources.Account_Web_Title;
                    webView.AuthToken = authToken;
                    webView.Source = url;
                    webView.Navigating += WebView_Navigating;
                    webView.Navigated += WebView_Navigated;
                });
            }

            catch (Exception ex)
            {
                // Any failure while binding is shown as a short alert with the exception message,
                // not rethrown.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    RenvedorApp.Current.MessageManager.ShortAlert($"{ex.Message} Sorry, there was an error trying to manage your account.");
                });
            }
        }

        void WebView_Navigated(object sender, Models.Controls.CookieNavigationEventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = false;
            });
        }

        void WebView_Navigating(object sender, Models.Controls.CookieNavigationEventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = true;
            });
        }

        private void OnClosedTapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (_isBusy == false)
                {
                    _isBusy = true;
                    // Assumes the app's main page is a FlyoutPage whose Detail is a NavigationPage
                    // that presented this page modally.
                    var rootPage = Xamarin.Forms.Application.Current.MainPage as FlyoutPage;
                    var subPage = rootPage.Detail as NavigationPage;
                    await subPage.Navigation.PopModalAsync();
                }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The confirmation is shown before _isBusy is checked, so the page is popped only
                // when the user answers Yes and no pop is already under way.
                if (await DisplayAlert("Alert", "Are you sure you want to exit your account management?", "Yes", "No") && _isBusy == false)
                {
                    _isBusy = true;
                    var rootPage = Xamarin.Forms.Application.Current.MainPage as FlyoutPage;
                    var subPage = rootPage.Detail as NavigationPage;

                    await subPage.Navigation.PopModalAsync();
                }
            });

            // Returning true consumes the hardware back press, so the only way back out is the
            // confirmation above.
            return true;
        }
    }
}
