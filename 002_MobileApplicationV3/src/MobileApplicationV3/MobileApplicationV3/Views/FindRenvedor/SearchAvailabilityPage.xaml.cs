/*
 * Builds the search-availability filter panel in code and wires every control to view-model
 * members by string binding paths, which resolve against the page's inherited BindingContext. Date
 * labels and the adult and kid counters raise commands through tap gestures, the checkboxes and
 * equipment entry use two-way-capable property bindings, and the equipment picker forwards
 * selection changes to a command. The small helpers add the tap gestures and the
 * checkbox-with-caption rows so each control is built the same way.
 */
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
        /// <summary>
        /// Binding paths are plain strings, so a misspelled path is not caught at compile time and
        /// the control just shows no value or does nothing on tap.
        /// </summary>
        private View CreateFilterContent()
        {
            var checkInLabel = new Label();
            checkInLabel.SetBinding(Label.TextProperty, "Calendar.CheckInDisplayText");
            AddTap(checkInLabel, "CheckInCalendarTappedCommand");

            var checkOutLabel = new Label();
            checkOutLabel.SetBinding(Label.TextProperty, "Calendar.CheckOutDisplayText");
            AddTap(checkOutLabel, "CheckInCalendarTappedCommand");

            var adultsTitle = new Label { Text = "Adults" };
            // Tapping the title or the count sends "plus" and only the separate "-" label sends
            // "minus", so one command handles both directions by its string parameter.
            AddTap(adultsTitle, "AdultsTappedCommand", "plus");
            var adultsCount = new Label();
            adultsCount.SetBinding(Label.TextProperty, "AdultsCount");
            AddTap(adultsCount, "AdultsTappedCommand", "plus");
            var adultsMinus = new Label { Text = "-" };
            AddTap(adultsMinus, "AdultsTappedCommand", "minus");

            var kidsTitle = new Label { Text = "Kids" };
            AddTap(kidsTitle, "KidsTappedCommand", "plus");
            var kidsCount = new Label();
            kidsCount.SetBinding(Label.TextProperty, "ChildrenCount");
            AddTap(kidsCount, "KidsTappedCommand", "plus");
            var kidsMinus = new Label { Text = "-" };
            AddTap(kidsMinus, "KidsTappedCommand", "minus");

            // BindableLayout creates one templated row per item in the Children collection and
            // adds or removes rows as that collection changes, if it raises change notifications.
            var childrenList = new StackLayout();
            childrenList.SetBinding(BindableLayout.ItemsSourceProperty, "Children");
            BindableLayout.SetItemTemplate(childrenList, CreateChildAgeTemplate());

            var petsCheckBox = new CheckBox();
            petsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "HasPets");

            // EquipmentPicker and EquipmentLengthEntry are existing members rather than new
            // controls, so each call adds one more behavior to the same picker and moves both into
            // the new layout; call this once per page.
            EquipmentPicker.SetBinding(Picker.SelectedItemProperty, "EquipmentType");
            var equipmentSelectedBehavior = new EventToCommandBehavior { EventName = "SelectedIndexChanged" };
            equipmentSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "EquipmentSelectedCommand");
            // The parameter binding sets the picker itself as its source, so the command receives
            // the newly selected item instead of a view-model value.
            equipmentSelectedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(nameof(Picker.SelectedItem), source: EquipmentPicker));
            EquipmentPicker.Behaviors.Add(equipmentSelectedBehavior);

            // The length entry is shown only while IsEquipmentLengthVisible is true, which lets
            // the view model hide it for equipment types that need no length.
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
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { adultsTitle, adultsCount, adultsMinus } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { kidsTitle, kidsCount, kidsMinus } },
                    childrenList,
                    CreateOption("Pets", petsCheckBox),
                    EquipmentPicker,
                    EquipmentLengthEntry,
                    CreateOption("Slideouts", slideoutsCheckBox),
                    CreateOption("RV Sites", rvSitesCheckBox),
                    CreateOption("Cabins & Lodging", cabinLodgingCheckBox),
                    CreateOption("Tent Sites", tentSiteCheckBox),
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { clearButton, applyButton } }
                }
            };
        }

        /// <summary>
        /// Builds the command binding relative to the view's own BindingContext, so the tap reaches
        /// the page's view model only after the view is placed in the page's tree; a null parameter
        /// is passed through as is.
        /// </summary>
        private static void AddTap(View view, string commandPath, string commandParameter = null)
        {
            var tap = new TapGestureRecognizer { CommandParameter = commandParameter };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Only the checkbox toggles the value; the caption label has no tap gesture and just sits
        /// vertically centered beside it.
        /// </summary>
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
