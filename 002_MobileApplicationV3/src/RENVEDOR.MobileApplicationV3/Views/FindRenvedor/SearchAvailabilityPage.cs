using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor
{
    public partial class SearchAvailabilityPage
    {
        private Picker EquipmentPicker;
        private Entry EquipmentLengthEntry;

        private void InitializeComponent()
        {
            EquipmentPicker = new Picker();
            EquipmentLengthEntry = new Entry { Keyboard = Keyboard.Numeric };
            EquipmentLengthEntry.Focused += MyEntry_Focused;

            Content = new ScrollView { Content = CreateFilterContent() };
        }
    }
}
