/*
 * Shows a reservation's details as a popup: a centered white frame holding a scrolling column of
 * labels and buttons. The view model is both the data source and the binding context. Every
 * tappable label and button binds to its ButtonTappedCommand and sends a string naming what was
 * tapped, such as "share" or "email". Rows appear top to bottom in the order they are added, so
 * reordering the Add calls reorders the screen.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Reservations;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Reservations
{
    public class ReservationDetailsPopup : PopupPage
    {
        public ReservationDetailsPopup(ReservationDetailsViewModel reservationDetails)
        {
            // Tappable and CommandButton bind by path only, so their commands come from this
            // context as the frame and layouts inherit it.
            BindingContext = reservationDetails;

            var details = new StackLayout();
            var campgroundName = new Label { Text = reservationDetails.CampgroundName, Style = (Style)Application.Current.Resources["text_title"] };
            // The name sends "campground" when tapped only if IsValidCampground is true; otherwise
            // it is a plain label.
            details.Children.Add(reservationDetails.IsValidCampground ? Tappable(campgroundName, "campground") : campgroundName);
            details.Children.Add(new Label { Text = reservationDetails.CampgroundDisplayAddress, TextColor = Color.Black });
            details.Children.Add(new Label { Text = $"{AppResources.Reservation_Details_Reservation_Number_Sym} {reservationDetails.ReservationID}", TextColor = Color.Black });
            details.Children.Add(new Label { Text = $"Site: {reservationDetails.Site}", TextColor = Color.Black });
            details.Children.Add(new Label { Text = reservationDetails.StayDates, TextColor = Color.Black });
            // Guest, equipment and payment items follow in that order; a null list adds no rows.
            AddDetails(details, reservationDetails.GuestDetails);
            AddDetails(details, reservationDetails.EquipmentDetails);
            AddDetails(details, reservationDetails.PaymentDetails);

            // Each contact row appears only when its value is non-empty, so a missing phone number
            // or email leaves no gap.
            AddContact(details, AppResources._info, reservationDetails.CampgroundPhoneNumber, "campgroundPhoneNumber");
            AddContact(details, AppResources._reservations, reservationDetails.CampgroundReservationNumber, "campgroundReservationPhoneNumber");
            AddContact(details, AppResources._email, reservationDetails.EmailAddress, "email");

            // A null ExpressArrival counts as unavailable, so the check-in button is left out.
            if (reservationDetails.ExpressArrival?.IsAvailable ?? false)
            {
                details.Children.Add(CommandButton("Start Check-In", "express"));
            }

            details.Children.Add(CommandButton("Share", "share"));
            details.Children.Add(CommandButton(AppResources._close, "close"));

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
                // An item with Title "Site" and Description "12" shows as "Site: 12", in bold when
                // IsBold is set.
                var label = new Label { Text = $"{item.Title}: {item.Description}", TextColor = Color.Black, FontAttributes = item.IsBold ? FontAttributes.Bold : FontAttributes.None };
                // Items with a tooltip send "rewards" when tapped.
                layout.Children.Add(item.HasToolTip ? Tappable(label, "rewards") : label);
            }
        }

        private static void AddContact(StackLayout layout, string title, string value, string buttonType)
        {
            if (!string.IsNullOrEmpty(value))
            {
                layout.Children.Add(Tappable(new Label { Text = $"{title}: {value}", TextColor = Color.Black }, buttonType));
            }
        }

        /// <summary>
        /// Adds a tap recognizer whose command is looked up by path on the label's binding context
        /// and receives buttonType. It returns the same label so the call can sit inside an Add.
        /// </summary>
        private static Label Tappable(Label label, string buttonType)
        {
            var tap = new TapGestureRecognizer { CommandParameter = buttonType };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ReservationDetailsViewModel.ButtonTappedCommand));
            label.GestureRecognizers.Add(tap);
            return label;
        }

        private static Button CommandButton(string text, string buttonType)
        {
            // Every button shares the "button_outline_primary" style from application resources
            // and sends buttonType, such as "close", to ButtonTappedCommand.
            var button = new Button { Text = text, CommandParameter = buttonType, Style = (Style)Application.Current.Resources["button_outline_primary"] };
            button.SetBinding(Button.CommandProperty, nameof(ReservationDetailsViewModel.ButtonTappedCommand));
            return button;
        }
    }
}
