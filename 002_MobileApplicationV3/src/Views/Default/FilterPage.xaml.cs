/*
 * Binds the filter page's controls to view model properties by name, so each binding resolves
 * against whatever object is the page's BindingContext and stays empty if no property with that
 * name exists there.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace Renvedor.MobileApplicationV3.Views
{
    public partial class FilterPage : ContentPage
    {
        private void ApplyBindings()
        {
            slSavedFilters.SetBinding(VisualElement.IsVisibleProperty, nameof(FilterPageViewModel.IsSavedFiltersVisible));
            slSavedFilters.SetBinding(BindableLayout.ItemsSourceProperty, nameof(FilterPageViewModel.SavedFilters));

            OpenNowSwitch.SetBinding(Switch.IsToggledProperty, nameof(FilterPageViewModel.IsOpenNowToggled));
            OpenAllYearSwitch.SetBinding(Switch.IsToggledProperty, nameof(FilterPageViewModel.IsOpenAllYearToggled));
            ChooseDatesToggle.SetBinding(Switch.IsToggledProperty, nameof(FilterPageViewModel.IsChooseDatesToggled));

            // The picker's visibility uses the same property as the date switch above, so toggling
            // that switch shows or hides the end date picker.
            endDateDatePicker.SetBinding(VisualElement.IsVisibleProperty, nameof(FilterPageViewModel.IsChooseDatesToggled));
            endDateDatePicker.SetBinding(DatePicker.DateProperty, nameof(FilterPageViewModel.EndDatePicker));
            // The maximum and minimum bounds limit which end dates the picker can select.
            endDateDatePicker.SetBinding(DatePicker.MaximumDateProperty, nameof(FilterPageViewModel.MaxCloseDateTimePickerValue));
            endDateDatePicker.SetBinding(DatePicker.MinimumDateProperty, nameof(FilterPageViewModel.MinCloseDateTimePickerValue));

            // A button bound to a command also takes its enabled state from that command's
            // CanExecute.
            btnApply.SetBinding(Button.CommandProperty, nameof(FilterPageViewModel.ApplyFilterCommand));
            btnSave.SetBinding(Button.CommandProperty, nameof(FilterPageViewModel.SaveFilterCommand));
        }
    }
}
