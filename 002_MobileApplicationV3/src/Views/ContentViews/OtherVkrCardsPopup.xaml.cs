/*
 * Popup page that lists the signed-in user's rewards accounts and lets them pick a different
 * primary card. When it appears it loads the account details, puts the current account in one view
 * and the rest in a list. Picking a list item asks for confirmation, stores the choice as the
 * primary card ID, then closes every popup. Closing by any route raises OnPopupClosed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherVkrCardsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public event System.EventHandler<object> OnPopupClosed;
        public OtherVkrCardsPopup()
        {
            InitializeComponent();
        }


        protected override void OnDisappearing()
        {
            // Copying to a local means a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler<object> handler = OnPopupClosed;
            handler?.Invoke(this, EventArgs.Empty);
        }
        protected override async void OnAppearing()
        {
            await DefaultDataBind();
        }

        public async Task DefaultDataBind()
        {
            DeviceProfile device = RenvedorApp.Current.GetDeviceProfile();
            ContentProfile content = RenvedorApp.Current.GetContentProfile();

            // ConfigureAwait(false) lets the code after this run off the UI thread, so the
            // bindings below are posted to the main thread.
            User userAccountInfo = await new AccountsBLL(device, content).GetAccountDetailsAsync(await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false));

            // With zero or one account nothing is bound. For accounts A, B and C with B current, B
            // becomes the primary view's context and A and C fill the list.
            if (userAccountInfo != null && userAccountInfo.RewardsAccounts.Count > 1)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                    {
                        CurrentPrimaryVkrCard.BindingContext =
                            userAccountInfo.RewardsAccounts.Find(x => x.AccountNumber == userAccountInfo.CurrentRewardsAccountID);
                        OtherVkrCards.ItemsSource =
                            userAccountInfo.RewardsAccounts.FindAll(x => x.AccountNumber != userAccountInfo.CurrentRewardsAccountID);
                    }
                );
            }
        }


        private async void OtherVkrCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var current = e.CurrentSelection.FirstOrDefault() as VkrAccount;

            // The awaited answer may resume off the UI thread, which is why the navigation below
            // is posted to the main thread.
            var confAnswer = await DisplayAlert(
                AppResources._confirmation,
                string.Format(AppResources.Other_Renvedor_Rewards_Confirmation_Message, current.AccountNumber),
                AppResources._yes,
                AppResources._no
                ).ConfigureAwait(false);

            // Answering no skips saving but still closes all popups, so the primary card stays
            // unchanged.
            if (confAnswer)
            {
                await RenvedorApp.Current.Preferences.PrimaryVkrCardID(current.AccountNumber).ConfigureAwait(false);
            }
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PopAllPopupAsync().ConfigureAwait(false));
           
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PopAllPopupAsync().ConfigureAwait(false));
        }
    }
}
