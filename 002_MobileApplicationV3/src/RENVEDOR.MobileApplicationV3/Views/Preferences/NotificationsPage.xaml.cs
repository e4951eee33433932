/*
 * Builds a notification-preferences panel in code: four switches and one error label, each bound
 * by property name to the page's binding context. Every switch binds two-way to its own toggle
 * property and also runs one shared toggled command, passing that property's name as the parameter
 * so the command can tell which switch changed.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    public partial class NotificationsPage : ContentPage
    {
        void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(NotificationsPage));
            // This lookup must come after LoadFromXaml, because the named element exists only once
            // the XAML is loaded.
            SubScribedCampgroundStack = this.FindByName<StackLayout>("SubScribedCampgroundStack");
        }

        private View CreateNotificationSettings()
        {
            var layout = new StackLayout();

            layout.Children.Add(CreateToggle(nameof(NotificationSettingsViewModel.IsNationalPushNotificationsToggled)));
            layout.Children.Add(CreateToggle(nameof(NotificationSettingsViewModel.IsEmergencyAlertToggled)));
            layout.Children.Add(CreateToggle(nameof(NotificationSettingsViewModel.IsFavoritesEventsToggled)));
            layout.Children.Add(CreateToggle(nameof(NotificationSettingsViewModel.IsFavoritiesHotDealsToggled)));

            var errorLabel = new Label();
            // Visibility and text come from separate properties, so the label shows only while the
            // view model flags an error.
            errorLabel.SetBinding(IsVisibleProperty, nameof(NotificationSettingsViewModel.IsCampgroundSubscriptionErrorVisible));
            errorLabel.SetBinding(Label.TextProperty, nameof(NotificationSettingsViewModel.CampgroundSubscriptionErrorMessage));
            layout.Children.Add(errorLabel);

            return layout;
        }

        private static Switch CreateToggle(string propertyName)
        {
            var toggle = new Switch();
            // The binding is two-way so that flipping the switch writes the new value back to the
            // property.
            toggle.SetBinding(Switch.IsToggledProperty, propertyName, BindingMode.TwoWay);

            var toggledBehavior = new EventToCommandBehavior
            {
                EventName = nameof(Switch.Toggled),
                CommandParameter = propertyName
            };
            // This command is bound by name, so all four switches share the same command.
            toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(NotificationSettingsViewModel.ToggledCommand));
            toggle.Behaviors.Add(toggledBehavior);

            return toggle;
        }
    }
}
