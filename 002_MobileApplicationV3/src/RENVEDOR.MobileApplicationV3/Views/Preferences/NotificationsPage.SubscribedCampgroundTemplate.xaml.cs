/*
 * Builds the row template for the notifications page's list of subscribed campgrounds, where each
 * row is a two-column grid with the campground name on the left and a delete image button on the
 * right. The name label binds to the row item's Name. The button's command comes from the nearest
 * ancestor whose binding context is a NotificationSettingsViewModel, and the button passes the row
 * item itself as the command parameter. Styles and colours come through FindResource, which checks
 * page resources first and then application resources.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        private DataTemplate CreateSubscribedCampgroundTemplate()
        {
            // The factory runs for each row it builds, so every row gets its own grid, bindings,
            // visual states and resource lookups.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnSpacing = 10,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(40) }
                    }
                };

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    MinimumWidthRequest = 100,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 100
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(SubscribedCampgroundViewModel.Name));
                grid.Children.Add(nameLabel);

                var deleteButton = new ImageButton
                {
                    StyleId = "DeleteCampgroundSubscriptionButton",
                    Margin = new Thickness(0, 4, 4, 0),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    Style = (Style)FindResource("image_button_outline_primary"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Source = new FontImageSource
                    {
                        FontFamily = "FontAwesomeRegular",
                        Glyph = "\uF2ED",
                        Size = 25,
                        Color = (Color)FindResource("Red")
                    }
                };
                Grid.SetColumn(deleteButton, 1);
                // A plain binding would resolve against the row item, which has no such command,
                // so the relative source climbs to the page-level view model instead.
                deleteButton.SetBinding(ImageButton.CommandProperty, new Binding(
                    "DeleteSubscribedCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(NotificationSettingsViewModel))));
                // "." binds the whole row item, so the command receives the subscription this row
                // shows.
                deleteButton.SetBinding(ImageButton.CommandParameterProperty, ".");

                // Pressed shrinks the button to 0.8 of its size, and Normal sets the scale back to
                // 1 so the button returns to full size when released.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                var normalState = new VisualState { Name = "Normal" };
                normalState.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1d });
                commonStates.States.Add(normalState);
                var pressedState = new VisualState { Name = "Pressed" };
                pressedState.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 0.8 });
                commonStates.States.Add(pressedState);
                VisualStateManager.GetVisualStateGroups(deleteButton).Add(commonStates);

                grid.Children.Add(deleteButton);
                return grid;
            });
        }

        private object FindResource(string key)
        {
            // A page-level key wins over an application-level key with the same name, and
            // Resources is checked for null before use.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
