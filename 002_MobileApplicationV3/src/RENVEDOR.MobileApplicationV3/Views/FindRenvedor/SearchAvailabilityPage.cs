/*
 * Builds a picker of the factory's equipment-type keys in title case, a numeric length entry, and
 * scrollable filter content.
 */
using System.Globalization;
using System.Linq;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor
{
    public partial class SearchAvailabilityPage
    {
        private Picker EquipmentPicker;
        private Entry EquipmentLengthEntry;

        private void InitializeComponent()
        {
            EquipmentPicker = new Picker
            {
                Title = AppResources._equipment,
                ItemsSource = SearchAvailabilityFactory.EquipmentTypes.Keys.Select(CultureInfo.InvariantCulture.TextInfo.ToTitleCase).ToList()
            };
            EquipmentLengthEntry = new Entry { Keyboard = Keyboard.Numeric };
            EquipmentLengthEntry.Focused += MyEntry_Focused;

            Content = new ScrollView { Content = CreateFilterContent() };
        }
    }
}
