using Renvedor.MobileApplicationV3.Models.Objects.UI;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor
{
    public partial class SearchAvailabilityPage : ContentPage
    {
        private View CreateFilterContent()
        {
            var checkInLabel = new Label();
            checkInLabel.SetBinding(Label.TextProperty, "Calendar.CheckInDisplayText");
            AddTap(checkInLabel, "CheckInCalendarTappedCommand");

            var checkOutLabel = new Label();
            checkOutLabel.SetBinding(Label.TextProperty, "Calendar.CheckOutDisplayText");
            AddTap(checkOutLabel, "CheckInCalendarTappedCommand");

            var adultsTitle = new Label { Text = "Adults" };
            AddTap(adultsTitle, "AdultsTappedCommand");
            var adultsCount = new Label();
            adultsCount.SetBinding(Label.TextProperty, "AdultsCount");
            AddTap(adultsCount, "AdultsTappedCommand");

            var kidsTitle = new Label { Text = "Kids" };
            AddTap(kidsTitle, "KidsTappedCommand");
            var kidsCount = new Label();
            kidsCount.SetBinding(Label.TextProperty, "ChildrenCount");
            AddTap(kidsCount, "KidsTappedCommand");

            var childrenList = new StackLayout();
            childrenList.SetBinding(BindableLayout.ItemsSourceProperty, "Children");

            var petsCheckBox = new CheckBox();
            petsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "HasPets");

            EquipmentPicker.SetBinding(Picker.SelectedItemProperty, "EquipmentType");
            var equipmentSelectedBehavior = new EventToCommandBehavior { EventName = "SelectedIndexChanged" };
            equipmentSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "EquipmentSelectedCommand");
            EquipmentPicker.Behaviors.Add(equipmentSelectedBehavior);

            EquipmentLengthEntry.SetBinding(VisualElement.IsVisibleProperty, "IsEquipmentLengthVisible");
            EquipmentLengthEntry.SetBinding(Entry.TextProperty, "EquipmentLength");

            var slideoutsCheckBox = new CheckBox();
            slideoutsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "HasSlideouts");

            var rvSitesCheckBox = new CheckBox();
            rvSitesCheckBox.SetBinding(CheckBox.IsCheckedProperty, "HasRvSites");

            var cabinLodgingCheckBox = new CheckBox();
            cabinLodgingCheckBox.SetBinding(CheckBox.IsCheckedProperty, "HasCabinLodging");

            var tentSiteCheckBox = new CheckBox();
            tentSiteCheckBox.SetBinding(CheckBox.IsCheckedProperty, "HasTentSite");

            var clearButton = new Button { Text = "Clear" };
            clearButton.SetBinding(Button.CommandProperty, "ClearSearchAvailabilityCommand");

            var applyButton = new Button { Text = "Apply" };
            applyButton.SetBinding(Button.CommandProperty, "ApplySearchAvailabilityCommand");

            return new StackLayout
            {
                Children =
                {
                    checkInLabel,
                    checkOutLabel,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { adultsTitle, adultsCount } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { kidsTitle, kidsCount } },
                    childrenList,
                    CreateOption("Pets", petsCheckBox),
                    CreateOption("Slideouts", slideoutsCheckBox),
                    CreateOption("RV Sites", rvSitesCheckBox),
                    CreateOption("Cabins & Lodging", cabinLodgingCheckBox),
                    CreateOption("Tent Sites", tentSiteCheckBox),
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { clearButton, applyButton } }
                }
            };
        }

        private static void AddTap(View view, string commandPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
        }

        private static View CreateOption(string text, CheckBox checkBox)
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { checkBox, new Label { Text = text, VerticalOptions = LayoutOptions.Center } }
            };
        }
    }
}
