/*
 * Shows a campground's information and reservation phone numbers as tappable rows, with a fallback
 * message when it has neither. The constructor only stores the two numbers. OnAppearing reads them
 * each time the page appears, hides the empty rows and fills the labels. Tapping a row passes its
 * number to the platform phone dialer, and any failure becomes an alert rather than an exception.
 * Cancel pops the page off the navigation stack.
 */
using System;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneModalPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and read by OnAppearing and the tap handlers. Null or empty
        /// means that number is absent.
        /// </summary>
        private string _informationPhone { get; set; }
        private string _reservationPhone { get; set; }

        /// <summary>
        /// The reservationEmail argument is stored in _reservationPhone and used as the reservation
        /// number for both display and dialing.
        /// </summary>
        public PhoneModalPage(string informationPhone, string reservationEmail)
        {
            this.InitializeComponent();
            this._informationPhone = informationPhone;
            this._reservationPhone = reservationEmail;
        }
        protected override void OnAppearing()
        {
            // Visibility and label changes touch UI controls, so they are posted to the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.gridInformationPhone.IsVisible = (!string.IsNullOrEmpty(this._informationPhone));
                this.gridReservationPhone.IsVisible = (!string.IsNullOrEmpty(this._reservationPhone));

                // An empty string counts the same as null, so "" hides the row just as a missing
                // number does.
                if (!string.IsNullOrEmpty(this._informationPhone))
                {
                    this.gridInformationPhone.IsVisible = true;
                    this.txtInformationPhone.Text = this._informationPhone;
                }
                else
                {
                    this.gridInformationPhone.IsVisible = false;
                }

                if (!string.IsNullOrEmpty(this._reservationPhone))
                {
                    this.gridReservationPhone.IsVisible = true;
                    this.txtReservationPhone.Text = this._reservationPhone;
                }
                else
                {
                    this.gridReservationPhone.IsVisible = false;
                }

                // The fallback text shows only when both rows are hidden, for example with a null
                // information number and a "" reservation number.
                this.txtNoPhone.IsVisible = ((string.IsNullOrEmpty(this._informationPhone)) && (string.IsNullOrEmpty(this._reservationPhone)));

            });
        }

        /// <summary>
        /// The catches run from most specific to most general. An ArgumentNullException gets a "not
        /// found" alert, an unsupported device gets its own message, and any other exception falls
        /// through to the generic alert.
        /// </summary>
        private void ReservationPhoneTapped(object sender, EventArgs e)
        {
            try
            {
                PhoneDialer.Open(this._reservationPhone);
            }
            catch (ArgumentNullException)
            {
                // The alert is queued on the main thread and not awaited, so the handler returns
                // before the user closes it.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "This campgrounds Reservation number could not be found.", "Close");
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
            };
        }

        /// <summary>
        /// Follows the same flow as ReservationPhoneTapped but dials the information number and
        /// uses its own "not found" wording.
        /// </summary>
        private void InformationPhoneTapped(object sender, EventArgs e)
        {
            try
            {
                PhoneDialer.Open(this._informationPhone);
            }
            catch (ArgumentNullException)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "This campgrounds Information number could not be found.", "Close");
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
            };
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the page is removed.
            this.Navigation.PopAsync();
        }
    }
}
