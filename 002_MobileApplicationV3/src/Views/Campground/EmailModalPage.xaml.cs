/*
 * Shows up to two email addresses given at construction and opens the device mail client for the
 * one tapped. Each time the page appears, it shows a row for each non-empty address, or a no-email
 * label when both are empty. The cancel handler pops the page off the navigation stack.
 */
using System;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailModalPage : ContentPage {

        /// <summary>
        /// Set once in the constructor, then read by the appearing logic and by both tap handlers.
        /// </summary>
        string _informationEmail { get; set; }
        string _reservationEmail { get; set; }

        public EmailModalPage(string informationEmail, string reservationEmail) {
            this.InitializeComponent();
            this._informationEmail = informationEmail;
            this._reservationEmail = reservationEmail;
        }

        /// <summary>
        /// Visibility is recomputed on every appearance. For example, information "x@y" with an
        /// empty reservation address shows only the information row and hides the no-email label.
        /// </summary>
        protected override void OnAppearing() {
            MainThread.BeginInvokeOnMainThread(() => {
                if (!string.IsNullOrEmpty(_informationEmail)) {
                    this.gridInformationEmail.IsVisible = true;
                    this.txtInformationEmail.Text = this._informationEmail;
                }
                else {
                    this.gridInformationEmail.IsVisible = false;
                }

                if (!string.IsNullOrEmpty(_reservationEmail)) {
                    this.gridReservationEmail.IsVisible = true;
                    this.txtReservationEmail.Text = this._reservationEmail;
                }
                else {
                    this.gridReservationEmail.IsVisible = false;
                }

                // The label shows only when neither address has text.
                this.txtNoEmail.IsVisible = string.IsNullOrEmpty(_informationEmail) && string.IsNullOrEmpty(_reservationEmail);
            });
        }

        void ReservationEmailTapped(object sender, EventArgs e) {
            MainThread.BeginInvokeOnMainThread(async () => {
                // Prefixing the address with "mailto:" makes the launcher hand the address to the
                // mail client.
                await Launcher.OpenAsync(new Uri("mailto:" + _reservationEmail));
            });
        }

        async void InformationEmailTapped(object sender, EventArgs e) {
            MainThread.BeginInvokeOnMainThread(async () => {
                await Launcher.OpenAsync(new Uri("mailto:"+_informationEmail));
            });
        }

        void CancelClicked(object sender, EventArgs e) {
            MainThread.BeginInvokeOnMainThread(async () => {
                await Navigation.PopAsync();
            });
        }
    }
}
