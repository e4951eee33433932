/*
 * Shows the availability search page bound to the given filter view model, and selects all
 * equipment length text when the focus handler runs.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAvailabilityPage : ContentPage
    {
        public SearchAvailabilityPage(SearchAvailabilityFilterViewModel searchAvailabilityViewModel)
        {
            // Set before InitializeComponent so bindings resolve against the view model as
            // controls load.
            BindingContext = searchAvailabilityViewModel;
            InitializeComponent();
        }

        private void MyEntry_Focused(object sender, FocusEventArgs e)
        {
            // this delays the SelectAll so we don't get overwritten by the default behavior
            MainThread.BeginInvokeOnMainThread(() =>
            {
                EquipmentLengthEntry.CursorPosition = 0;
                // Null text yields an empty selection.
                EquipmentLengthEntry.SelectionLength = EquipmentLengthEntry.Text?.Length ?? 0;
            });
        }
    }
}
