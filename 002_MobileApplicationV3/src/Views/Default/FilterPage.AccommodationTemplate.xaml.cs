/*
 * Builds, in code rather than XAML, the row template for an accommodation list on the filter page,
 * and resolves styles by key. Each row sends its tap to the page view model's AccommodationCommand
 * with the row's item as the parameter. It shows Accommodation.Name beside a switch bound to
 * AccommodationSelected, with a one-unit divider underneath. FindStyle searches page resources
 * before application resources.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Switch = Xamarin.Forms.Switch;

namespace Renvedor.MobileApplicationV3.Views
{
    public partial class FilterPage : ContentPage
    {
        private DataTemplate CreateAccommodationTemplate()
        {
            // The factory runs once for each row it creates, so every row gets its own controls
            // and gesture recognizer.
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // A row's BindingContext is its item, so the command is found on the nearest
                // ancestor whose BindingContext is a FilterPageViewModel; the "." binding then
                // passes the item itself as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("AccommodationCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var nameLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Accommodation.Name");

                var selectedSwitch = new Switch
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // The label stays in the default column 0, and the two star columns split the
                // width evenly.
                Grid.SetColumn(selectedSwitch, 1);
                selectedSwitch.SetBinding(Switch.IsToggledProperty, "AccommodationSelected");
                // If no style is found, FindStyle returns null and the switch keeps its default
                // look.
                selectedSwitch.Style = FindStyle("switch_primary");

                var contentGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(10, 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                contentGrid.Children.Add(nameLabel);
                contentGrid.Children.Add(selectedSwitch);

                var divider = new BoxView
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Row 1 has a fixed height of 1, matching the divider's HeightRequest.
                Grid.SetRow(divider, 1);

                var rowGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = new GridLength(1) }
                    }
                };
                rowGrid.Children.Add(contentGrid);
                rowGrid.Children.Add(divider);

                var rootGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                // The gesture sits on the outermost grid so that a tap anywhere in the row,
                // including the top padding, runs the command.
                rootGrid.GestureRecognizers.Add(tapGesture);
                rootGrid.Children.Add(rowGrid);

                return rootGrid;
            });
        }

        private Style FindStyle(string key)
        {
            object style;
            // A page resource wins over an application resource with the same key; a found value
            // that is not a Style gives null here instead of falling through to the application
            // lookup.
            if (Resources != null && Resources.TryGetValue(key, out style))
                return style as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out style))
                return style as Style;
            return null;
        }
    }
}
