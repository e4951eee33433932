/*
 * Loads the savings partners for the current device profile each time the page appears and lists
 * them. Tapping one opens a detail popup for that partner. The loaded list is kept in a field so
 * the tap handler can look up the partner by ID.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.ExclusiveSavings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Rewards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenvedorPartnersPage : ContentPage
    {
        /// <summary>
        /// Stays null until the first OnAppearing load completes, and is replaced on every
        /// reappearance.
        /// </summary>
        private List<RenvedorPartner> exclusiveSavingsPartners;

        public RenvedorPartnersPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            exclusiveSavingsPartners = await new ExclusiveSavingsBLL(RenvedorApp.Current.GetDeviceProfile()).GetExclusiveSavingsPartnersAsync();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                RewardsPartnersCollection.ItemsSource = exclusiveSavingsPartners;
            });

            var page_name = "default_" + GetType().Name;
            // After ConfigureAwait(false) the rest may run off the main thread, so the UI binding
            // is done before this point.
            var id = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A logged-out user is sent as an empty ID.
            AnalyticsHelper.AddPageLoadEvent(page_name, null, id ?? "");
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var tappedEvent = (TappedEventArgs) e;
            // The tap parameter must be a string ID; matching is exact and case-sensitive, and no
            // match yields null.
            var partner = exclusiveSavingsPartners.Find(x => x.ID.Equals((string) tappedEvent.Parameter, StringComparison.Ordinal));

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushPopupAsync(new RenvedorPartnerDetailPopupPage(partner));
            });
        }
    }
}
