/*
 * Shows a home-screen prompt for an upcoming stay, with two tap handlers. One opens a reservation
 * details popup. The other builds an express-arrival web address and opens it in a browser. Both
 * handlers read the tapped Frame's BindingContext as a ReservationDetailsViewModel and do nothing
 * if the sender or its context is of another type.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Views.Reservations;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeUpcomingStayPrompt : ContentView
    {
        public Frame ExpressArrivalBtn;

        public HomeUpcomingStayPrompt()
        {
            InitializeComponent();

            // With accessible font sizes on Android the button is 35 tall instead of 30, leaving
            // room for larger text.
            btnReservationDetails.HeightRequest = AccessibilityHelper.IsAndroidWithAccessibleFontSizes ? 35 : 30;
            ViewDetailsLabel.Padding = AccessibilityHelper.GetLabelPaddingWithIcon();
        }


        private void btnReservationDetails_Tapped(object sender, EventArgs e)
        {
            var resDeatails = sender as Frame;

            if(resDeatails != null)
            {
                var reservation = resDeatails.BindingContext as ViewModels.ReservationDetailsViewModel;

                // The popup push is queued on the main thread, so this handler returns before the
                // popup appears.
                if (reservation != null)
                    MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushPopupAsync(new ReservationDetailsPopup(reservation)).ConfigureAwait(false));
            }
        }

        private void ExpressArivalBtn_Tapped(object sender, EventArgs e)
        {
            var expressArrivalBtn = sender as Frame;

            if (expressArrivalBtn != null)
            {
                var reservation = expressArrivalBtn.BindingContext as ViewModels.ReservationDetailsViewModel;

                if (reservation != null && reservation.ExpressArrival != null)
                {
                    // The format string takes five values in order: alias, reservation ID, date,
                    // last name and security key. The culture-formatted short date and the last
                    // name are URL-encoded because they can contain slashes or spaces.
                    var expressArrivalUrl = string.Format(AppSettings.ExpressArrivalUrl,
                        reservation.ExpressArrival.CampgroundAlias,
                        reservation.ExpressArrival.ReservationID,
                        WebUtility.UrlEncode(reservation.ExpressArrival.ArrivalDate.ToShortDateString()),
                        WebUtility.UrlEncode(reservation.ExpressArrival.LastName),
                        reservation.ExpressArrival.SecurityKey);

                    // SystemPreferred uses the platform's in-app browser view where one exists.
                    MainThread.BeginInvokeOnMainThread(async () => await Browser.OpenAsync(expressArrivalUrl, BrowserLaunchMode.SystemPreferred));
                }
            }
        }
    }
}
