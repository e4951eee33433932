/*
 * Runs the second login step, in which the user enters a four-character verification code split
 * over four entry fields. Pasting or typing all four characters into the first field spreads them
 * across the fields. Verify joins the fields, appends a configured delimiter and the password
 * saved from the first step, and sends the result as the password in a new login request. On
 * success the flyout detail is replaced with the home tabs and the modal page is closed; otherwise
 * an alert explains the problem. All UI work is posted to the main thread, because the login call
 * resumes with ConfigureAwait(false).
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views.Default;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class MFAPageViewModel : BaseViewModel
    {
        public string Email { get; set; }
        /// <summary>
        /// The password from the first login step is kept private so Verify can send it after the
        /// code.
        /// </summary>
        private string Password { get; set; }
        public IAsyncCommand<string> ButtonTappedCommand { get; }
        public MFAPageViewModel(string email, string password)
        {
            Email = email;
            Password = password;
            // The view passes a string parameter naming the tapped button, which ButtonTapped
            // dispatches on.
            ButtonTappedCommand = new AsyncCommand<string>(ButtonTapped);
        }
        private string _step1 = string.Empty;
        private string _step2 = string.Empty;
        private string _step3 = string.Empty;
        private string _step4 = string.Empty;
        /// <summary>
        /// Starts at 4 so a whole code can be entered into the first field before anything is
        /// typed.
        /// </summary>
        private int _step1Limit = 4;
        private bool _isStep2Enabled;
        private bool _isStep3Enabled;
        private bool _isStep4Enabled;

        /// <summary>
        /// Each enable flag raises a notification only when its value actually changes.
        /// </summary>
        public bool IsStep2Enabled
        {
            get
            {
                return _isStep2Enabled;
            }
            set
            {
                if (value != _isStep2Enabled)
                {
                    _isStep2Enabled = value;
                    OnPropertyChanged(nameof(IsStep2Enabled));
                }
            }
        }

        public bool IsStep3Enabled
        {
            get
            {
                return _isStep3Enabled;
            }
            set
            {
                if (value != _isStep3Enabled)
                {
                    _isStep3Enabled = value;
                    OnPropertyChanged(nameof(IsStep3Enabled));
                }
            }
        }

        public bool IsStep4Enabled
        {
            get
            {
                return _isStep4Enabled;
            }
            set
            {
                if (value != _isStep4Enabled)
                {
                    _isStep4Enabled = value;
                    OnPropertyChanged(nameof(IsStep4Enabled));
                }
            }
        }
        public int Step1Limit
        {
            get
            {
                return _step1Limit;
            }
            set
            {
                _step1Limit = value;
                OnPropertyChanged(nameof(Step1Limit));
            }
        }
        public string Step1
        {
            get
            {
                return _step1;
            }
            set
            {
                // A four-character value is split, so "1234" leaves Step1 "1", Step2 "2", Step3
                // "3" and Step4 "4". Value must not be null, since Length is read first.
                if(value.Length == 4)
                {
                    Step1Limit = 1;
                    _step1 = value[0].ToString();
                    Step2 = value[1].ToString();
                    Step3 = value[2].ToString();
                    Step4 = value[3].ToString();
                }
                else if(value.Length == 0)
                {
                    Step1Limit = 4;
                    _step1 = value;
                }
                else
                {
                    // One to three characters are stored as given, and the limit drops to 1 so the
                    // field takes a single character.
                    _step1 = value;
                    Step1Limit = 1;
                }
                OnPropertyChanged(nameof(Step1));
            }
        }
        public string Step2
        {
            get
            {
                return _step2;
            }
            set
            {
                _step2 = value;
                OnPropertyChanged(nameof(Step2));
            }
        }

        public string Step3
        {
            get
            {
                return _step3;
            }
            set
            {
                _step3 = value;
                OnPropertyChanged(nameof(Step3));
            }
        }
        public string Step4
        {
            get
            {
                return _step4;
            }
            set
            {
                _step4 = value;
                OnPropertyChanged(nameof(Step4));
            }
        }

        /// <summary>
        /// Unknown parameters are ignored.
        /// </summary>
        private async Task ButtonTapped(string param)
        {
            switch (param)
            {
                case "verify":
                    await VerifyTapped();
                    break;
                case "back":
                    // Assumes the main page is a FlyoutPage whose detail is a NavigationPage; the
                    // MFA page is popped from that modal stack.
                    MainThread.BeginInvokeOnMainThread(async () => await ((Application.Current.MainPage as FlyoutPage).Detail as NavigationPage).Navigation.PopModalAsync());
                    break;
                case "camperServiceNumber":
                    CamperServicesPhoneNumber_Tapped();
                    break;
                default:
                    break;
            }
        }

        private async Task VerifyTapped()
        {
            // Every field must hold non-whitespace text, or the incomplete-entry alert is shown
            // and no request is made.
            if (!string.IsNullOrWhiteSpace(Step1) && !string.IsNullOrWhiteSpace(Step2) && !string.IsNullOrWhiteSpace(Step3) && !string.IsNullOrWhiteSpace(Step4))
            {
                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                var contentProfile = RenvedorApp.Current.GetContentProfile();
                var authenticationBLL = new AuthenticationBLL(deviceProfile, contentProfile);
                var mfa = new StringBuilder();
                mfa.Append(Step1.Trim());
                mfa.Append(Step2.Trim());
                mfa.Append(Step3.Trim());
                mfa.Append(Step4.Trim());
                // With fields "1","2","3","4" the sent value is "1234" followed by the delimiter
                // and the password, so server and app must agree on the delimiter.
                mfa.Append(AppSettings.MFADelimiter);
                mfa.Append(Password);
                RequestLoginResult result;
                // Without a connection no request is sent and an internet error alert is shown.
                if (deviceProfile.HasConnection)
                {
                    MainThread.BeginInvokeOnMainThread(() => DependencyService.Get<ILoadingPageService>().ShowLoadingPage());
                    // ConfigureAwait(false) lets the code after this run off the UI thread, which
                    // is why every following UI step goes through BeginInvokeOnMainThread.
                    result = await authenticationBLL.RequestLoginAsync(Email, mfa.ToString()).ConfigureAwait(false);
                    MainThread.BeginInvokeOnMainThread(() => DependencyService.Get<ILoadingPageService>().HideLoadingPage());
                    if (result?.Success == true)
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            (Application.Current.MainPage as FlyoutPage).Detail = new NavigationPage(new HomeTabbedPage());
                            // The detail is swapped to a fresh navigation stack rooted at the home
                            // tabs before the modal MFA page is closed.
                            await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PopModalAsync();
                        });
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // A null result or a blank error message falls back to the generic MFA
                            // error text.
                            await Application.Current.MainPage.DisplayAlert(AppResources._error, string.IsNullOrWhiteSpace(result?.ErrorMessage) ? AppResources.MFA_error : result.ErrorMessage, AppResources._close);
                        });
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources._error, AppResources._internet_error_try_again, AppResources._close);
                    });
                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources._error, AppResources.MFA_Entry_Incomplete, AppResources._close);
                });
            }
        }
        /// <summary>
        /// The number comes from the localized resources, and each failure type gets its own
        /// apology alert.
        /// </summary>
        private void CamperServicesPhoneNumber_Tapped()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    PhoneDialer.Open(AppResources.Rewards_Camper_Experience_Number);
                }
                catch (ArgumentNullException)
                {
                    // Number was null or white space
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry, AppResources._dialer_null_input, AppResources._close);
                }
                catch (FeatureNotSupportedException)
                {
                    // Phone Dialer is not supported on this device.
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry, AppResources._dialer_not_supported, AppResources._close);
                }
                catch (Exception)
                {
                    // Other error has occurred.
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry, AppResources._dialer_other_error, AppResources._close);
                }
            });
        }
    }
}
