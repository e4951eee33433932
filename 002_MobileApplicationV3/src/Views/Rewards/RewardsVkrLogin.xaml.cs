/*
 * Xamarin.Forms page that prompts for a rewards login, bound to a NoRewardsViewModel built from
 * the given page number. The constructor binds the view model, loads the XAML, then queues
 * accessibility-based sizing onto the main thread. Each time the page appears, it sets the header
 * from a remote-config price and logs a page-load analytics event.
 */
using System;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Helpers;
using System.Threading.Tasks;
using System.Web;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Views.Rewards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RewardsVkrLogin : ContentPage
    {
        /// <summary>
        /// Same object as BindingContext, so OnAppearing updates the view model directly.
        /// </summary>
        private NoRewardsViewModel _rewardsViewModel;

        public RewardsVkrLogin(int page)
        {
            _rewardsViewModel = new NoRewardsViewModel(page);

            BindingContext = _rewardsViewModel;

            InitializeComponent();

            // Must follow InitializeComponent, since the named labels and button exist only after
            // it.
            SetPurchaseOrRenewLabelFontSize();

            SetPurchaseOrRenewLabelPadding();

            SetLoginLabelFontSize();
        }

        protected override async void OnAppearing()
        {
            string priceString = RenvedorApp.Current.RemoteConfigManager?.Get<string>("rewards_pricing");

            MainThread.BeginInvokeOnMainThread(() => {
                RewardsMissingMessage.TextType = TextType.Html;
                RewardsMissingMessage.TextType = TextType.Text;
            });

            // A null config manager or an empty price gives the default header; a price such as
            // "4.99" is placed into the formatted header instead.
            _rewardsViewModel.RewardsHeaderDisplayText = string.IsNullOrEmpty(priceString) ? AppResources.Vkr_Login_Header_Text_Default : string.Format(AppResources.Vkr_Login_Header_Text, priceString);

            // Uses the runtime type name, giving "rewards_RewardsVkrLogin".
            var eventName = "rewards_" + GetType().Name;
            // ConfigureAwait(false) lets the rest run off the UI thread, and the only step after
            // it is the analytics call.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);

            Helpers.AnalyticsHelper.AddPageLoadEvent(eventName, null, userId ?? string.Empty);
        }

        private void SetPurchaseOrRenewLabelFontSize()
        {
            MainThread.BeginInvokeOnMainThread(() => {
                PurchaseOrRenewLabel.FontSize = AccessibilityHelper.GetButtonLabelFontSize();
            });
        }

        private void SetPurchaseOrRenewLabelPadding()
        {
            MainThread.BeginInvokeOnMainThread(() => {
                PurchaseOrRenewLabel.Padding = AccessibilityHelper.GetLabelPaddingWithIcon();
            });
        }

        private void SetLoginLabelFontSize()
        {
            MainThread.BeginInvokeOnMainThread(() => {
                LoginButton.FontSize = AccessibilityHelper.GetButtonLabelFontSize();
            });
        }
    }
}
