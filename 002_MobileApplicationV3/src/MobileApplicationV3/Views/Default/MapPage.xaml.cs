/*
 * Builds, in code, the row layout for each auto-suggest result: a grid with a fixed-width icon
 * column and a text column, over a thin separator row. Each row shows the result's Name and routes
 * taps to root's handler, passing that Name as the command parameter.
 */
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class MapPage : ContentPage
    {
        private sealed partial class AutoSuggestTemplateLoader
        {
            /// <summary>
            /// Each call builds a fresh set of views, so no two rows share a control.
            /// </summary>
            internal object LoadDataTemplate()
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                Image image = new Image();
                Label label = new Label();
                BoxView boxView = new BoxView();
                Grid grid = new Grid();

                grid.Margin = new Thickness(10.0, 3.0);
                grid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(30.0) },
                    new ColumnDefinition { Width = GridLength.Star }
                };
                grid.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(3.0) }
                };

                // The path resolves against the row's binding context, so the parameter is the
                // tapped item's own Name.
                tapGestureRecognizer.SetBinding(
                    TapGestureRecognizer.CommandParameterProperty,
                    nameof(FindARenvedorResultItem.Name));
                tapGestureRecognizer.Tapped
                    += root.SearchBarAutoResults_ListView_OnItemTapped;
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                // The image gets no Grid.SetRow or SetColumn, so it takes the defaults, row 0 and
                // column 0, the 30-wide column.
                image.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
                image.Source = ImageSource.FromFile("renvedor_logo.png");
                image.VerticalOptions = LayoutOptions.Center;
                image.WidthRequest = 20.0;
                grid.Children.Add(image);

                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 1);
                label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                label.LineBreakMode = LineBreakMode.WordWrap;
                label.SetBinding(Label.TextProperty, nameof(FindARenvedorResultItem.Name));
                // Components are floats from 0 to 1; alpha 1.0 makes the text fully opaque.
                label.TextColor = new Color(
                    0.27450981736183167,
                    0.2823529541492462,
                    0.3490196168422699,
                    1.0);
                label.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(label);

                // Row 1 is 3 high, and this 1-high box is centered in it across both columns.
                Grid.SetRow(boxView, 1);
                Grid.SetColumnSpan(boxView, 2);
                // As a dynamic resource, the separator follows later changes to the "LightGray"
                // resource.
                boxView.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightGray");
                boxView.HeightRequest = 1.0;
                boxView.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(boxView);
                return grid;
            }
        }
    }
}
