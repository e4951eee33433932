/*
 * Shows a popup with an information phone and a reservation phone, each in its own row that the
 * user taps to open the device dialer. The constructor stores both numbers. OnAppearing hides the
 * row of any missing number and shows a no-phone notice when both are missing. The tap handlers
 * pass the stored number to PhoneDialer and report failures in alerts, and Cancel closes the
 * popup.
 */
using Renvedor.MobileApplicationV3.Resx;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhonePopup : PopupPage
    {
        string _informationPhone { get; set; }
        string _reservationPhone { get; set; }

        /// <summary>
        /// The second argument, whatever its name, becomes the reservation number that the
        /// reservation row shows and dials.
        /// </summary>
        public PhonePopup(string informationPhone, string reservationEmail)
        {
            InitializeComponent();
            _informationPhone = informationPhone;
            _reservationPhone = reservationEmail;
        }

        protected override void OnAppearing()
        {
            // Null and empty both count as missing. For example, ("555-0100", "") shows only the
            // information row, and (null, "") hides both rows and shows txtNoPhone.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                gridInformationPhone.IsVisible = !String.IsNullOrEmpty(_informationPhone);
                gridReservationPhone.IsVisible = !String.IsNullOrEmpty(_reservationPhone);

                if (!String.IsNullOrEmpty(_informationPhone))
                {
                    gridInformationPhone.IsVisible = true;
                    txtInformationPhone.Text = _informationPhone;
                }
                else
                {
                    gridInformationPhone.IsVisible = false;
                }

                if (!String.IsNullOrEmpty(_reservationPhone))
                {
                    gridReservationPhone.IsVisible = true;
                    txtReservationPhone.Text = _reservationPhone;
                }
                else
                {
                    gridReservationPhone.IsVisible = false;
                }

                txtNoPhone.IsVisible = (String.IsNullOrEmpty(_informationPhone) && String.IsNullOrEmpty(_reservationPhone));
            });
        }

        void ReservationPhoneTapped(object sender, EventArgs e)
        {
            // The specific catches come before the general one, so a missing number or an
            // unsupported dialer gets its own message, and any other error gets the generic alert.
            try
            {
                PhoneDialer.Open(_reservationPhone);
            }
            catch (ArgumentNullException)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "We couldn't find a phone number associated with this campground.", "Close");
                });
            }
            catch (FeatureNotSupportedException)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "This device does not support opening of your phone dialer. Please try dialing the phone number.", "Close");
                });
            }
            catch (Exception)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "There was an error while trying to open your phone dialer, please try again.", "Close");
                });
            }
        }

        void InformationPhoneTapped(object sender, EventArgs e)
        {
            // Only an unsupported dialer is caught here; any other exception from PhoneDialer.Open
            // leaves this handler.
            try
            {
                PhoneDialer.Open(_informationPhone);
            }
            catch (FeatureNotSupportedException)
            {
                DisplayAlert("Phone", "Phone calls are not supported on this device.", "OK");
            }
        }

        void CancelClicked(object sender, EventArgs e)
        {
            // Passing true animates the popup as it is removed from the popup stack.
            this.Navigation.PopPopupAsync(true);
        }
    }
}
