/*
 * Runs the add-account screen. It checks the entered email and password, attempts a login through
 * AuthenticationBLL, and then moves to the home page, an email-verification page or an MFA page,
 * or shows an error alert. ButtonTappedCommand receives a string key from the view and dispatches
 * it to Login or Skip, or opens a modal AccountManagePage for the forgot-password or register URL.
 * Validation writes its results into error-visibility and placeholder-colour properties, which
 * raise change notifications for the bound view. Page swaps and dialogs are posted to the main
 * thread because code after ConfigureAwait(false) may resume off it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class AddAccountViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound from the view; the string parameter selects the action in ButtonTapped.
        /// </summary>
        public IAsyncCommand<string> ButtonTappedCommand { get; }

        private Color _passwordPlaceholderColor = Color.Default;

        public Color PasswordPlaceholderColor
        {
            get => _passwordPlaceholderColor;
            set
            {
                _passwordPlaceholderColor = value;
                OnPropertyChanged(nameof(PasswordPlaceholderColor));
            }
        }

        private Color _emailAddressPlaceholderColor = Color.Default;

        public Color EmailAddressPlaceholderColor
        {
            get => _emailAddressPlaceholderColor;
            set
            {
                _emailAddressPlaceholderColor = value;
                OnPropertyChanged(nameof(EmailAddressPlaceholderColor));
            }
        }

        private bool _isEmailAddressErrorVisible;

        public bool IsEmailAddressErrorVisible
        {
            get => _isEmailAddressErrorVisible;
            set
            {
                _isEmailAddressErrorVisible = value;
                OnPropertyChanged(nameof(IsEmailAddressErrorVisible));
            }
        }

        /// <summary>
        /// Starts as empty rather than null, so Trim in Login and IsLoginButtonEnabled can be
        /// evaluated before anything is typed.
        /// </summary>
        private string _email = string.Empty;

        public string Email
        {
            get => _email;
            set
            {
                // Each edit also raises notifications for the derived properties, so the login
                // button's enabled state updates while the user types.
                _email = value;
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(IsLoginButtonEnabled));
                OnPropertyChanged(nameof(IsEmailAddressErrorVisible));
                OnPropertyChanged(nameof(EmailEntryFieldColor));
            }
        }

        
        private string _password = string.Empty;

        public string Password
        {
            get => _password;
            set
            {
                // Raises the login-button and password-colour notifications as well, so bound
                // controls re-read them on each keystroke.
                _password = value;
                OnPropertyChanged(nameof(Password));
                OnPropertyChanged(nameof(IsLoginButtonEnabled));
                OnPropertyChanged(nameof(PasswordErrorColor));
            }
        }

        private bool _isPasswordErrorVisible;

        public bool IsPasswordErrorVisible
        {
            get => _isPasswordErrorVisible;
            set
            {
                _isPasswordErrorVisible = value;
                OnPropertyChanged(nameof(IsPasswordErrorVisible));
            }
        }

        public bool IsLoginButtonEnabled => !string.IsNullOrWhiteSpace(Password) && 
                                            !string.IsNullOrWhiteSpace(Email);

        public Color PasswordErrorColor => IsPasswordErrorVisible ? Color.Red : Color.Default;
        /// <summary>
        /// Derived from the error flag on each read rather than stored, so it has no setter.
        /// </summary>
        public Color EmailEntryFieldColor => IsEmailAddressErrorVisible ? Color.Red : Color.Default;

        public AddAccountViewModel()
        {
            // Wraps ButtonTapped so the view can bind a single command with a string parameter.
            ButtonTappedCommand = new AsyncCommand<string>(x =>ButtonTapped(x));
        }

        private async Task ButtonTapped(string buttonTapped)
        {
            // A key that matches no case falls through and does nothing.
            switch (buttonTapped)
            {
                case "login":
                    await Login();
                    break;
                case "skip":
                    await Skip();
                    break;
                case "forgot":
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The cast requires Application.Current.MainPage to be a MainPage, or it
                        // throws InvalidCastException.
                        await ((MainPage) Application.Current.MainPage).Detail.Navigation.PushModalAsync(
                            new Views.Accounts.AccountManagePage(AppSettings.ForgotPasswordUrl));
                    });
                    break;

                case "register":
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await ((MainPage) Application.Current.MainPage).Detail.Navigation.PushModalAsync(
                            new Views.Accounts.AccountManagePage(AppSettings.RegisterAccountUrl));
                    });
                    break;
            }
        }

        private async Task Skip()
        {
            // The continuation may run off the UI thread because of ConfigureAwait(false), so the
            // detail-page swap below is posted to the main thread.
            await RenvedorApp.Current.Preferences.IsFirstRunComplete(true).ConfigureAwait(false);

            _eventTracker.SendEvent("account_login_wizard_skipped");

            MainThread.BeginInvokeOnMainThread(() =>
            {
                ((FlyoutPage)Application.Current.MainPage).Detail = new NavigationPage(new Views.Default.HomeTabbedPage());
            });
        }

        private async Task Login()
        {
            // The profiles and the AuthenticationBLL are created fresh on each login attempt.
            var deviceHelper = RenvedorApp.Current.GetDeviceProfile();
            var dataHelper = RenvedorApp.Current.GetContentProfile();
            var authBll = new AuthenticationBLL(deviceHelper, dataHelper);

            // Both fields are checked before deciding, so the email and password errors can be
            // shown together.
            var hasError = false;

            // The address is validated after trimming surrounding whitespace.
            if (!Helpers.EntryHelper.IsEmailAddressValid(Email.Trim()))
            {
                IsEmailAddressErrorVisible = true;
                // Reads the shared "Red" colour from the application resource dictionary; a
                // missing key makes the indexer throw.
                EmailAddressPlaceholderColor = (Color) Application.Current.Resources["Red"];

                hasError = true;
            }
            else
            {
                IsEmailAddressErrorVisible = false;
                EmailAddressPlaceholderColor = Color.Default;
            }

            if (string.IsNullOrWhiteSpace(Password.Trim()))
            {
                PasswordPlaceholderColor = (Color) Application.Current.Resources["Red"];
                IsPasswordErrorVisible = true;
                hasError = true;
            }
            else
            {
                PasswordPlaceholderColor = Color.Default;
                IsPasswordErrorVisible = false;
            }

            // If either check failed, no request is made and the error states stay visible.
            if (!hasError)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<ILoadingPageService>().ShowLoadingPage();
                });

                // When offline, the else branch hides the loading overlay and shows the generic
                // internet error instead.
                if (deviceHelper.HasConnection)
                {
                    // ConfigureAwait(false) is why every UI step after this call is wrapped in
                    // BeginInvokeOnMainThread.
                    var loginResult = await authBll.RequestLoginAsync(Email, Password).ConfigureAwait(false);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    });

                    // A null result counts as a failure because the null-coalescing fallback is
                    // false.
                    if (loginResult?.Success ?? false)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Only on Android is the autofill manager committed, before the detail
                            // page is replaced with the home tabs.
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                DependencyService.Get<ICrossAutofillManager>().Commit();
                            }

                            ((FlyoutPage)Application.Current.MainPage).Detail = new NavigationPage(new Views.Default.HomeTabbedPage());
                        });

                        // The login event, with the user id, is sent after the page swap has been
                        // queued.
                        _eventTracker.SendEvent("account_login", new Dictionary<string, string>
                        {
                            ["user_id"] = loginResult.UserID
                        });
                    }
                    else if (loginResult?.ErrorMessage.Equals("Sorry, you must verify your email address before you log in.") ?? false)
                    {
                        var encodedEmail = HttpUtility.UrlEncode(Email);
                        var url = string.Format(AppSettings.VerifyEmailSso, encodedEmail);

                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushModalAsync(
                                new Views.Accounts.AccountManagePage(url));
                        });
                    }
                    else if (loginResult?.ErrorMessage.Equals("Sorry, your account has Multi-factor Authentication enabled, please provide a login code.", StringComparison.OrdinalIgnoreCase) ?? false)
                    {
                        // The MFA message is compared case-insensitively, and the email and
                        // password are passed to MFAVerificationPage, which is wrapped in a
                        // NavigationPage.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushModalAsync(
                                new NavigationPage(new Views.Accounts.MFAVerificationPage(Email, Password)));
                        });
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // Any other failure shows the server's message, or the generic
                            // internet message when the result is null.
                            await Application.Current.MainPage.DisplayAlert(AppResources._login_error_title, loginResult?.ErrorMessage ?? AppResources._internet_error_try_again, AppResources._okay);
                        });
                    }
                }
                else
                {
                    // Hiding the overlay and showing the alert run together on the main thread.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                        await Application.Current.MainPage.DisplayAlert(AppResources._login_error_title, AppResources._internet_error_try_again, AppResources._okay);
                    });
                }
            }
        }
    }
}
