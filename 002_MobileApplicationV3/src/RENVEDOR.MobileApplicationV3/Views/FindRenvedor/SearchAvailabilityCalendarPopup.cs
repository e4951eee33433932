/*
 * Shows a popup for picking check-in and check-out dates, bound to a calendar view model. Both
 * pickers share the model's minimum and maximum dates and write their choice back through two-way
 * bindings. The clear and OK buttons run the model's commands, so clearing and applying are
 * handled by the model. The controls sit in a white frame, centered with a 20-unit margin.
 */
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels.FindAKOA;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor
{
    public class SearchAvailabilityCalendarPopup : PopupPage
    {
        public SearchAvailabilityCalendarPopup(SearchAvailabilityCalendarViewModel calendar)
        {
            BindingContext = calendar;

            var checkIn = new DatePicker();
            // The limits are bound before the date, so the first date set is checked against them.
            checkIn.SetBinding(DatePicker.MinimumDateProperty, nameof(SearchAvailabilityCalendarViewModel.MinimumDate));
            checkIn.SetBinding(DatePicker.MaximumDateProperty, nameof(SearchAvailabilityCalendarViewModel.MaximumDate));
            // Two-way, so a date picked here goes back to the model's start date and a change in
            // the model moves the picker.
            checkIn.SetBinding(DatePicker.DateProperty, nameof(SearchAvailabilityCalendarViewModel.SelectedStartDate), BindingMode.TwoWay);

            var checkOut = new DatePicker();
            checkOut.SetBinding(DatePicker.MinimumDateProperty, nameof(SearchAvailabilityCalendarViewModel.MinimumDate));
            checkOut.SetBinding(DatePicker.MaximumDateProperty, nameof(SearchAvailabilityCalendarViewModel.MaximumDate));
            // Bound to the end date in the same way; the two pickers do not limit each other.
            checkOut.SetBinding(DatePicker.DateProperty, nameof(SearchAvailabilityCalendarViewModel.SelectedEndDate), BindingMode.TwoWay);

            // The button text is localized, and the action is the model's command, so this view
            // holds no button logic.
            var clearButton = new Button { Text = AppResources._clear };
            clearButton.SetBinding(Button.CommandProperty, nameof(SearchAvailabilityCalendarViewModel.ClearButtonTapped));

            var applyButton = new Button { Text = AppResources._ok };
            applyButton.SetBinding(Button.CommandProperty, nameof(SearchAvailabilityCalendarViewModel.ButtonTappedCommand));

            Content = new Frame
            {
                Margin = new Thickness(20),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Children = { checkIn, checkOut, clearButton, applyButton } }
            };
        }
    }
}
