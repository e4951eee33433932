/*
 * Shows the signed-in user's account and offers three actions: changing the profile image through
 * a popup, editing account details in a modal page, and logging out. When the page appears it
 * reads the device and content profiles, loads the current user through AccountsBLL, and binds a
 * UserViewModel to the page. Most awaits use ConfigureAwait(false), so their continuations may
 * resume off the UI thread, and every control change is therefore posted through MainThread. After
 * the popup closes or the edit page reports an update, the avatar is refreshed from the profile
 * image stored in Preferences.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.Shared;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountMenuPage : ContentPage
    {
        #region // Private and Protected Members

        private Models.DeviceProfile deviceProfile { get; set; }
        private Models.ContentProfile contentProfile { get; set; }

        private ViewModels.UserViewModel _userViewModel;
        /// <summary>
        /// Guards against opening a second edit page or alert while one is in progress. It is only
        /// read and written inside main-thread callbacks.
        /// </summary>
        private bool _isEditingAccountBusy;

        #endregion // Private and Protected Members

        #region // Constructors

        public AccountMenuPage()
        {
            _userViewModel = new ViewModels.UserViewModel();

            InitializeComponent();
        }

        #endregion // Constructors

        #region // Page Control Methods

        protected async override void OnAppearing()
        {
            deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            contentProfile = RenvedorApp.Current.GetContentProfile();

            // The page-load analytics event is recorded only after the account details have
            // finished loading.
            await LoadAccountDetails(deviceProfile, contentProfile).ConfigureAwait(false);

            string pageName = $"account_{GetType().Name}";
            // A null user ID becomes an empty string, so the analytics call always receives a
            // non-null ID.
            string loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false) ?? "";
            AnalyticsHelper.AddPageLoadEvent(pageName, null, loggedInUserId);
        }

        #endregion // Page Control Methods

        #region // Private Methods

        private async Task LoadAccountDetails(Models.DeviceProfile deviceProfile, Models.ContentProfile contentProfile)
        {
            string profileImageSource = await RenvedorApp.Current.Preferences.ProfileImage().ConfigureAwait(false);

            AccountsBLL _accountBll = new AccountsBLL(deviceProfile, contentProfile);

            User user = await _accountBll.GetCurrentLoggedInUserAsync().ConfigureAwait(false);

            // The launch logo is set first as a fallback and is replaced only when a stored
            // profile image path is non-blank.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                UpdatingContentIndicator.IsVisible = true;

                UserImage.Source = "renvedor_launch_logo.png";
                UserImage.BindingContext = true;

                if (!string.IsNullOrWhiteSpace(profileImageSource))
                {
                    UserImage.Source = profileImageSource;
                }
            });

            // When no user is returned, the previous view model and BindingContext stay in place.
            if (user != null)
            {
                string profileImage = await RenvedorApp.Current.Preferences.ProfileImage().ConfigureAwait(false);

                _userViewModel = UserViewModelFactory.Construct(user, profileImage);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    BindingContext = _userViewModel;
                });
            }

            // Posts to the main thread run in the order they were queued, so this hide step
            // follows the earlier show step.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                UpdatingContentIndicator.IsVisible = false;
            });
        }

        /// <summary>
        /// Maps points to a fraction of the bar in two linear bands. Zero gives 0, and 20000 or
        /// more gives 1. For example, 3250 points gives 0.5 × (0.02 + 3250/6500) = 0.26.
        /// </summary>
        private static double CalculateProgressBar(double points)
        {
            double baseProgress = 0.02;
            double halfProgress = 0.5;

            if (points == 0)
            {
                return 0;
            }
            else if (points < 6500)
            {
                double progress = baseProgress + (points / 6500);
                return halfProgress * progress;
            }
            // Create a linear scale from 0.5 to 1 based on points between 6501 and 20,000
            else if (points < 20000)
            {
                // For example, 13250 points gives 0.5 × (6750/13500) = 0.25, so the method returns
                // 0.75.
                double progress = 0.5 * ((points - 6500) / 13500);
                return halfProgress + progress;
            }
            else
            {
                return 1;
            }
        }

        private async void ProfileImage_Tapped(object sender, EventArgs e)
        {
            await LoadProfileImageChoosePopup();
        }

        private void ChangeAccountDetailsButton_Clicked(object sender, EventArgs e)
        {
            // Editing needs a connection. When offline, the user gets a short alert instead of the
            // edit page.
            if (RenvedorApp.Current.GetDeviceProfile().HasConnection)
            {
                AccountManagePage _page = new AccountManagePage();
                // After the edit page reports changed data, the avatar is reloaded from
                // Preferences. A blank stored value leaves the current image unchanged.
                _page.OnDataUpdated += async (s, ea) =>
                {
                    string profileImage = await RenvedorApp.Current.Preferences.ProfileImage();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (!string.IsNullOrWhiteSpace(profileImage))
                        {
                            UserImage.Source = profileImage;
                        }
                    });
                };

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The flag stays set until the modal push completes, so a repeated tap in the
                    // meantime is ignored.
                    if (!_isEditingAccountBusy)
                    {
                        _isEditingAccountBusy = true;
                        await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushModalAsync(_page);
                        _isEditingAccountBusy = false;
                    }
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!_isEditingAccountBusy)
                    {
                        _isEditingAccountBusy = true;
                        RenvedorApp.Current.MessageManager.ShortAlert("Sorry, an internet connection is required to edit your account details.");
                        _isEditingAccountBusy = false;
                    }
                });
            }
        }

        private async void ChangeProfileImage_Clicked(object sender, EventArgs e)
        {
            await LoadProfileImageChoosePopup();
        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            // The button is disabled and the loading overlay shown before the network call, which
            // prevents a second logout request.
            MainThread.BeginInvokeOnMainThread(() => { LogoutButton.IsEnabled = false; });
            MainThread.BeginInvokeOnMainThread(() => { DependencyService.Get<ILoadingPageService>().ShowLoadingPage(); });

            Models.DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            Models.ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();

            AuthenticationBLL _authenticationBLL = new AuthenticationBLL(deviceProfile, contentProfile);

            bool result = await _authenticationBLL.RequestLogoutAsync().ConfigureAwait(false);

            // On success, cookies and stored subscriptions and favorites are cleared before the
            // overlay is hidden. The detail is then replaced with a new navigation stack rooted at
            // HomeTabbedPage, which drops the account pages.
            if (result)
            {
                DependencyService.Get<Models.Interfaces.ICookieManager>().DeleteAllCookies();
                await PreferencesBLL.RemoveSubscriptionsAndFavoritesAsync(contentProfile, deviceProfile);

                MainThread.BeginInvokeOnMainThread(() => { DependencyService.Get<ILoadingPageService>().HideLoadingPage(); });

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ((FlyoutPage)Application.Current.MainPage).Detail = new NavigationPage(new HomeTabbedPage());
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => { DependencyService.Get<ILoadingPageService>().HideLoadingPage(); });

                // On failure, the button is re-enabled so the user can retry, and an alert is
                // shown.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    LogoutButton.IsEnabled = true;
                    await DisplayAlert("Login Error!", "There was an error while trying to log out.", "Close");
                });
            }
        }

        private async Task LoadProfileImageChoosePopup()
        {
            string loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID();
            // When no user is signed in, the method returns without opening the popup.
            if (string.IsNullOrWhiteSpace(loggedInUserId))
            {
                return;
            }

            ProfileImageSelectorPopup popupPage = new ProfileImageSelectorPopup();
            // When the popup closes, the avatar is re-read from Preferences, so a newly chosen
            // image appears without reloading the page.
            popupPage.OnPopupClosed += async (sender1, e1) =>
            {
                string profileImage = await RenvedorApp.Current.Preferences.ProfileImage();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!string.IsNullOrWhiteSpace(profileImage))
                    {
                        UserImage.Source = profileImage;
                    }
                });
            };

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, popupPage);
            });
        }

        #endregion // Private Methods
    }
}
