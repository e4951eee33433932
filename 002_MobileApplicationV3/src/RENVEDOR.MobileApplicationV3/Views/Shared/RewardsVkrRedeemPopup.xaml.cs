/*
 * Popup page that builds its content from XAML and removes itself from the popup stack when its
 * click handler runs.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RewardsVkrRedeemPopup : PopupPage
    {
        public RewardsVkrRedeemPopup()
        {
            InitializeComponent();
        }

        private void CloseRedeemPopup_Clicked(object sender, EventArgs e)
        {
            // Queued on the UI thread and not awaited, so the handler returns before the popup
            // finishes closing.
            MainThread.BeginInvokeOnMainThread(async () =>  await Navigation.PopPopupAsync());
        }
    }
}
