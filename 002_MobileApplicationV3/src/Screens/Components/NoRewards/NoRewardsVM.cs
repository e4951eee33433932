/*
 * Backs a rewards screen for a logged-out user or a logged-in user without VKR, chosen by the
 * integer given to the constructor, which also decides whether the login button shows. One command
 * maps a string parameter to a login page push or to purchase and information pages in the system
 * browser. The other opens the phone dialer with a fixed number and shows an alert when that
 * fails.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class NoRewardsViewModel : BaseViewModel
    {


        public enum RewardsLoginPageType
        {
            LoggedOut = 0,
            LoggedInNoVKR = 1
        }

        public NoRewardsViewModel(int pageType)
        {
            // Enum.ToObject does not check that the value is defined, so an argument such as 2
            // yields an unnamed RewardsLoginPageType value rather than an exception; that value is
            // not LoggedOut, so IsLoginButtonVisible is false.
            RewardsPageType = (RewardsLoginPageType)Enum.ToObject(typeof(RewardsLoginPageType), pageType);

            // With allowsMultipleExecutions false, each command reports itself not executable
            // while an earlier run is still awaiting, so repeated taps do not push two pages or
            // open two browsers.
            ButtonTappedCommand = new AsyncCommand<string>(ButtonTapped, allowsMultipleExecutions: false);
            CamperServiceNumberTappedCommand = new AsyncCommand(OpenCaller, allowsMultipleExecutions: false);

        }

        public IAsyncCommand CamperServiceNumberTappedCommand
        {
            get;
        }

        public IAsyncCommand<string> ButtonTappedCommand
        {
            get;
        }

        private string _rewardsHeaderDisplayText = AppResources.Vkr_Login_Header_Text_Default;

        public string RewardsHeaderDisplayText
        {
            get { return _rewardsHeaderDisplayText; }
            set
            {
                if (!_rewardsHeaderDisplayText.Equals(value))
                {
                    _rewardsHeaderDisplayText = value;
                    OnPropertyChanged(nameof(RewardsHeaderDisplayText));
                }
            }
        }

        public bool IsLoginButtonVisible => RewardsPageType == RewardsLoginPageType.LoggedOut;

        private RewardsLoginPageType _rewardsPageType;

        public RewardsLoginPageType RewardsPageType
        {
            get { return _rewardsPageType; }
            set
            {
                if (_rewardsPageType != value)
                {
                    _rewardsPageType = value;
                    OnPropertyChanged(nameof(RewardsPageType));
                }
            }
        }

        /// <summary>
        /// The command parameter selects the action; any other string, including null, matches no
        /// case and does nothing.
        /// </summary>
        private async Task ButtonTapped(string buttonTappedType)
        {
            switch (buttonTappedType)
            {
                case "login":
                    // Assumes the main page is a FlyoutPage and pushes the login page onto its
                    // Detail navigation stack.
                    await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Views.Accounts.AccountLoginPage());
                    break;
                case "purchase":
                    await Browser.OpenAsync(AppSettings.VkrPurchaseUrl, BrowserLaunchMode.SystemPreferred);
                    break;
                case "info":
                    await Browser.OpenAsync(AppSettings.VkrMoreInformationUrl, BrowserLaunchMode.SystemPreferred);
                    break;
            };

        }

        private async Task OpenCaller()
        {
            try
            {
                // PhoneDialer.Open is synchronous; the method is async only so the failure alerts
                // below can be awaited.
                PhoneDialer.Open(AppResources.Rewards_Camper_Experience_Number);

            }
            catch (ArgumentNullException anEx)
            {
                // Phone Number was null or white space
                await Application.Current.MainPage.DisplayAlert("Sorry", "We couldn't find a phone number associated with this campground.", "Close");
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
                await Application.Current.MainPage.DisplayAlert("Sorry", "This device does not support opening of your phone dialer. Please try dialing the phone number.", "Close");
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                await Application.Current.MainPage.DisplayAlert("Sorry", "There was an error while trying to open your phone dialer, please try again.", "Close");
            }
        }
    }
}
