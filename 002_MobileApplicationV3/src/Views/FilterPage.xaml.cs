/*
 * Builds, in code rather than XAML, the template for one amenity filter row: the amenity name on
 * the left, a switch on the right and a one-unit divider underneath. Tapping anywhere on the row
 * sends that row's item to the AmenitiesCommand of the page's FilterPageViewModel, and the switch
 * shows the item's AmenitySelected value.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views
{
    public partial class FilterPage : ContentPage
    {
        private DataTemplate CreateAmenityFilterTemplate()
        {
            // The factory lambda runs once for each row that gets built, so every row gets its own
            // controls and its own gesture recognizer.
            return new DataTemplate(() =>
            {
                var container = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.Center
                };

                var tap = new TapGestureRecognizer();
                // The command is on the page view model, not on the item, so the binding walks up
                // the visual tree to the nearest ancestor whose binding context is a
                // FilterPageViewModel.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AmenitiesCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
                // "." passes the whole item bound to this row as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                container.GestureRecognizers.Add(tap);

                // The star row takes all the height left over after the fixed one-unit row that
                // holds the divider.
                var rows = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = new GridLength(1) }
                    }
                };

                var content = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(10, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var nameLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Amenity.Name");
                content.Children.Add(nameLabel);

                var selectedSwitch = new Switch
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // The label stays in column 0 by default, so the two equal star columns split the
                // row between name and switch.
                Grid.SetColumn(selectedSwitch, 1);
                selectedSwitch.SetBinding(Switch.IsToggledProperty, "AmenitySelected");
                selectedSwitch.SetDynamicResource(VisualElement.StyleProperty, "switch_primary");
                content.Children.Add(selectedSwitch);

                rows.Children.Add(content);

                var divider = new BoxView
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The content grid stays in row 0 by default, so the divider sits below it.
                Grid.SetRow(divider, 1);
                rows.Children.Add(divider);

                container.Children.Add(rows);
                return container;
            });
        }
    }
}
