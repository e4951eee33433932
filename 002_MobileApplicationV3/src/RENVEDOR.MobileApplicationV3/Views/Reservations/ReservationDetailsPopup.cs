using Renvedor.MobileApplicationV3.Models.Objects.Reservations;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Reservations
{
    public class ReservationDetailsPopup : PopupPage
    {
        public ReservationDetailsPopup(ReservationDetailsViewModel reservationDetails)
        {
            BindingContext = reservationDetails;

            var details = new StackLayout();
            details.Children.Add(new Label { Text = reservationDetails.CampgroundName, Style = (Style)Application.Current.Resources["text_title"] });
            details.Children.Add(new Label { Text = reservationDetails.StayDates, TextColor = Color.Black });
            AddDetails(details, reservationDetails.GuestDetails);
            AddDetails(details, reservationDetails.EquipmentDetails);
            AddDetails(details, reservationDetails.PaymentDetails);

            var closeButton = new Button { Text = AppResources._close, Style = (Style)Application.Current.Resources["button_outline_primary"] };
            closeButton.Clicked += async (sender, e) => await Navigation.PopPopupAsync();
            details.Children.Add(closeButton);

            Content = new Frame
            {
                Margin = new Thickness(20),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Content = new ScrollView { Content = details }
            };
        }

        private static void AddDetails(StackLayout layout, System.Collections.Generic.IEnumerable<ReservationDetailItem> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                layout.Children.Add(new Label { Text = $"{item.Title}: {item.Description}", TextColor = Color.Black, FontAttributes = item.IsBold ? FontAttributes.Bold : FontAttributes.None });
            }
        }
    }
}
