/*
 * Shows up to two email addresses passed to the constructor and hides the row for any that is null
 * or empty. A no-email message appears only when both are missing. Tapping a visible address opens
 * the device's mail handler with a mailto link, and cancel closes the popup. The addresses are
 * stored once and read again on each appearance and tap.
 */
using System;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailPopup : PopupPage
    {
        private string _informationEmail { get; set; }

        private string _reservationEmail { get; set; }

        public EmailPopup(string informationEmail, string reservationEmail)
        {
            InitializeComponent();
            _informationEmail = informationEmail;
            _reservationEmail = reservationEmail;
        }

        /// <summary>
        /// Visibility is worked out again from the stored values each time the page appears, so the
        /// rows always match the constructor arguments.
        /// </summary>
        protected override void OnAppearing()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (!string.IsNullOrEmpty(_informationEmail))
                {
                    gridInformationEmail.IsVisible = true;
                    txtInformationEmail.Text = _informationEmail;
                }
                else
                {
                    gridInformationEmail.IsVisible = false;
                }

                if (!string.IsNullOrEmpty(_reservationEmail))
                {
                    gridReservationEmail.IsVisible = true;
                    txtReservationEmail.Text = _reservationEmail;
                }
                else
                {
                    gridReservationEmail.IsVisible = false;
                }

                // For example, an information email of "" and a reservation email of null show
                // only this message.
                txtNoEmail.IsVisible = string.IsNullOrEmpty(_informationEmail) && string.IsNullOrEmpty(_reservationEmail);
            });
        }

        private async void ReservationEmailTapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // This runs only from the reservation row, which is visible only when the address
                // is non-empty.
                await Launcher.OpenAsync(new Uri("mailto:" + _reservationEmail));
            });
        }

        private async void InformationEmailTapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Launcher.OpenAsync(new Uri("mailto:" + _informationEmail));
            });
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Closes this popup through the popup library's navigation extension.
                await Navigation.PopPopupAsync();
            });
        }
    }
}
