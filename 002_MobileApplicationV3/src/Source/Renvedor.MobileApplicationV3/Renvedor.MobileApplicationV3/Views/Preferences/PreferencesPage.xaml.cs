/*
 * Builds the preferences screen in code and binds every control to PreferencesViewModel members by
 * property name, so the page only works once its binding context is that view model. Each setting
 * switch two-way binds its on/off state and also sends its Toggled event to one shared
 * ToggleCommandAsync, with a string naming the setting. The notification and update buttons take
 * their command, visibility and enabled state from view-model flags, and the status label's text
 * comes from the view model.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    public partial class PreferencesPage : ContentPage
    {
        /// <summary>
        /// Only these controls are held in fields. The other switches and buttons stay local to
        /// BuildLayout once they are added to the tree.
        /// </summary>
        private Switch WifiToggleSwitch, LocationUsageToggleSwitch;
        private Label UpdateDataLabel;

        /// <summary>
        /// Hands construction to BuildLayout, so the whole visual tree comes from the code below.
        /// </summary>
        private void InitializeComponent()
        {
            BuildLayout();
        }

        private void BuildLayout()
        {
            Title = "Preferences";

            WifiToggleSwitch = CreateToggleSwitch(nameof(PreferencesViewModel.IsWifiOnlyToggled), "wifi");
            LocationUsageToggleSwitch = CreateToggleSwitch(nameof(PreferencesViewModel.IsShareLocationToggled), "location");
            var pushNotificationSwitch = CreateToggleSwitch(nameof(PreferencesViewModel.IsPushNotificationToggled), "notifications");

            var manageNotificationsButton = new Button { Text = "Manage notifications" };
            manageNotificationsButton.SetBinding(Button.CommandProperty, nameof(PreferencesViewModel.ManageNotificationsCommand));
            // The button shows only while push notifications are switched on, because it follows
            // the same flag as that switch.
            manageNotificationsButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PreferencesViewModel.IsPushNotificationToggled));

            var distanceSwitch = CreateToggleSwitch(nameof(PreferencesViewModel.IsDistanceToggled), "distanceUnits");
            var temperatureSwitch = CreateToggleSwitch(nameof(PreferencesViewModel.IsTemperatureUnitToggled), "temperatureUnits");

            UpdateDataLabel = new Label { VerticalOptions = LayoutOptions.Center };
            UpdateDataLabel.SetBinding(Label.TextProperty, nameof(PreferencesViewModel.UpdateLabelText));

            var updateButton = new Button { Text = "Update" };
            updateButton.SetBinding(Button.CommandProperty, nameof(PreferencesViewModel.UpdateCommandAsync));
            updateButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PreferencesViewModel.IsUpdateBtnVisible));
            // One flag drives both visibility and enabled state, so the button is shown and usable
            // together.
            updateButton.SetBinding(VisualElement.IsEnabledProperty, nameof(PreferencesViewModel.IsUpdateBtnVisible));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(16),
                    Spacing = 12,
                    Children =
                    {
                        CreateRow("Use Wi-Fi only", WifiToggleSwitch),
                        CreateRow("Share location", LocationUsageToggleSwitch),
                        CreateRow("Push notifications", pushNotificationSwitch),
                        manageNotificationsButton,
                        CreateRow("Distance in kilometers", distanceSwitch),
                        CreateRow("Temperature in Celsius", temperatureSwitch),
                        UpdateDataLabel,
                        updateButton
                    }
                }
            };
        }

        /// <summary>
        /// A single command serves all switches, so the parameter tells it which setting changed.
        /// For example, flipping the distance switch runs ToggleCommandAsync with "distanceUnits".
        /// </summary>
        private static Switch CreateToggleSwitch(string isToggledPath, string commandParameter)
        {
            var toggleSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
            // TwoWay lets a user's flip update the view model and lets view-model changes move the
            // switch. Toggled is raised on any change of IsToggled, including ones pushed through
            // this binding.
            toggleSwitch.SetBinding(Switch.IsToggledProperty, isToggledPath, BindingMode.TwoWay);

            var toggledBehavior = new EventToCommandBehavior
            {
                EventName = nameof(Switch.Toggled),
                CommandParameter = commandParameter
            };
            toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(PreferencesViewModel.ToggleCommandAsync));
            toggleSwitch.Behaviors.Add(toggledBehavior);

            return toggleSwitch;
        }

        private static View CreateRow(string text, View control)
        {
            // The label fills and expands across the row, which pushes the control to the right
            // edge.
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Text = text,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    control
                }
            };
        }
    }
}
