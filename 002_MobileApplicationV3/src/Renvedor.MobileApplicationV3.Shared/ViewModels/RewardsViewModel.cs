/*
 * Backs the rewards screen by holding the current rewards account, deriving the membership label
 * and renewal flag from it, and routing button taps by a string key. Setting CurrentRewardsAccount
 * raises change notifications for itself and for both derived properties, so their bindings
 * refresh together. RewardsButtonTappedCommand sends each key to a tab switch, a redeem popup, the
 * partners page or a renewal link in the browser. The partners and renewal actions first check
 * connectivity and show a no-connection alert when offline.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.Rewards;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class RewardsViewModel : BaseViewModel
    {
        private VkrAccount _currentRewardsAccount;

        #region Commands
        public IAsyncCommand<string> RewardsButtonTappedCommand { get; }

        #endregion

        public RewardsViewModel()
        {
            CurrentRewardsAccount = new VkrAccount();
            RewardsButtonTappedCommand = new AsyncCommand<string>(RewardsButtonTapped);
        }

        public VkrAccount CurrentRewardsAccount
        {
            get => _currentRewardsAccount;
            set
            {
                // The value is stored only when the field is null or the AccountNumber differs. An
                // account with the same number is not stored, so changes to its other fields raise
                // no notification. Once an account is held, value is dereferenced, so the caller
                // must pass a non-null account.
                if (this._currentRewardsAccount == null || this._currentRewardsAccount.AccountNumber != value.AccountNumber)
                {
                    this._currentRewardsAccount = value;
                    OnPropertyChanged(nameof(CurrentRewardsAccount));
                    OnPropertyChanged(nameof(IsWithinRenewalDate));
                    OnPropertyChanged(nameof(RewardsLevel));
                }
            }
        }

        public string RewardsLevel
        {
            get
            {
                // The comparison with the VIP resource string ignores case, and a null account or
                // level gives the base label.
                if (this.CurrentRewardsAccount?.MembershipLevel?.Equals(AppResources._vip, StringComparison.OrdinalIgnoreCase) == true)
                {
                    return AppResources.Rewards_VIP;
                }

                return AppResources.Rewards_BASE;
            }
        }

        public List<VkrAccount> RewardAccounts { get; set; }

        public bool IsWithinRenewalDate
        {
            get
            {
                // True when the account is expired or expires within 90 days from now: 30 days
                // ahead gives true and 120 days gives false. This needs CurrentRewardsAccount to
                // be non-null, which the constructor ensures.
                if (this.CurrentRewardsAccount.IsExpired || this.CurrentRewardsAccount.ExpirationDate < DateTime.Now.AddDays(90))
                {
                    return true;
                }
                return false;
            }
        }

        private async Task RewardsButtonTapped(string buttonType)
        {
            // A key that matches no case does nothing.
            switch (buttonType)
            {
                // This assumes MainPage is a FlyoutPage whose Detail is a NavigationPage with a
                // HomeTabbedPage root; any other shape throws an InvalidCastException.
                case "reservations":

                    ((HomeTabbedPage)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).RootPage).SetChildrenView(2);

                    break;
                case "renew":
                    this.RenewAccount();
                    break;
                case "redeem":

                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushPopupAsync(new Views.Shared.RewardsVkrRedeemPopup());

                    break;
                case "partners":

                    this.RenvedorPartners();

                    break;
            }
        }

        private void RenvedorPartners()
        {
            var internetAccess = Connectivity.NetworkAccess;
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            // The device counts as online if either the platform reports internet access or the
            // app's device profile reports a connection.
            if (internetAccess == NetworkAccess.Internet || deviceProfile.HasConnection)
            {
                // The push is queued on the main thread, so this method returns before the page
                // appears.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new RenvedorPartnersPage());
                });

            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry,
                        AppResources._no_active_connection, AppResources._close);
                });
            }
        }
        private void RenewAccount()
        {
            var internetAccess = Connectivity.NetworkAccess;
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            if (internetAccess == NetworkAccess.Internet ||  deviceProfile.HasConnection)
            {
                // When online but no account is set, nothing happens and no alert is shown.
                if (this.CurrentRewardsAccount != null)
                {
                    var renewalUrl = AppSettings.RewardsRenewDeepLink;

                    // The template gets the account number as argument 0 and the postal code as
                    // argument 1, and a null postal code formats as an empty string.
                    renewalUrl = string.Format(
                        renewalUrl,
                        this.CurrentRewardsAccount.AccountNumber,
                        this.CurrentRewardsAccount.PrimaryInformation?.PostalCode);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Browser.OpenAsync(
                            renewalUrl,
                            BrowserLaunchMode.SystemPreferred);
                    });
                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(
                        AppResources._Sorry,
                        AppResources._no_active_connection,
                        AppResources._close);
                });
            }
        }
    }
}
