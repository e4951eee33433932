/*
 * Builds the view tree for one saved-filter row in code: a white outer grid holding a content grid
 * and a one-unit separator line, with two labels and a delete image button inside the content
 * grid. The row reads CampgroundFilter.Name, FilterListString and FilterSelected from its own
 * item. Tapping anywhere on the row runs FilterSelectCommand with the whole item as the parameter.
 * The button runs DeleteFilterCommand with the filter's ID. Both commands are found on the nearest
 * ancestor binding context of type FilterPageViewModel. Several styles, colours and resources are
 * looked up by key in Application.Current.Resources, so those keys must exist before a row is
 * built.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Renvedor.MobileApplicationV3.Views
{
    public partial class FilterPage : ContentPage
    {
        private sealed partial class SavedFilterTemplate
        {
            /// <summary>
            /// Each call creates new controls and a new name scope, so rows never share views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid();
                var grid = new Grid();
                var label = new Label();
                var label2 = new Label();
                var imageButton = new ImageButton();
                var fontImageSource = new FontImageSource();
                var boxView = new BoxView();

                // The scope is attached to this row's root, so registering "btnDeleteSavedFilter"
                // in every row does not clash between rows.
                var nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);
                ((INameScope)nameScope).RegisterName("btnDeleteSavedFilter", imageButton);
                // StyleId is filled with the registered name only when nothing has set it already.
                if (imageButton.StyleId == null)
                    imageButton.StyleId = "btnDeleteSavedFilter";

                root.SetValue(VisualElement.BackgroundColorProperty, Color.White);
                // "*,1" gives the content the remaining height and leaves a one-unit row for the
                // separator added at the end.
                root.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,1"));

                // While the bound FilterSelected matches "True", the setter swaps the background
                // to the LightGray resource; when it stops matching, the white set above comes
                // back.
                var dataTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("FilterSelected"),
                    Value = "True"
                };
                var setter = new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Application.Current.Resources["LightGray"]
                };
                dataTrigger.Setters.Add(setter);
                root.Triggers.Add(dataTrigger);

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The relative source walks up the tree to the first ancestor whose BindingContext
                // is a FilterPageViewModel, while the "." parameter binding stays on the row's own
                // item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("FilterSelectCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(tapGestureRecognizer);

                grid.SetValue(View.MarginProperty, new Thickness(0.0, 5.0, 0.0, 0.0));
                grid.SetValue(Layout.PaddingProperty, new Thickness(10.0, 0.0));
                // "5*,40" lets the first column take the leftover width and fixes the second at 40
                // units.
                grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("5*,40"));
                grid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*"));
                // Zero spacing keeps the name line and the summary line directly together.
                grid.SetValue(Grid.RowSpacingProperty, 0.0);

                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                label.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
                label.SetBinding(Label.TextProperty, new Binding("CampgroundFilter.Name"));
                label.TextColor = Color.Black;
                label.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(label);

                Grid.SetRow(label2, 1);
                Grid.SetColumn(label2, 0);
                label2.FontAttributes = FontAttributes.Italic;
                label2.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                label2.HorizontalOptions = LayoutOptions.StartAndExpand;
                // The summary can wrap to three lines; any text beyond that is cut at the end.
                label2.LineBreakMode = LineBreakMode.TailTruncation;
                label2.MaxLines = 3;
                label2.SetBinding(Label.TextProperty, new Binding("FilterListString"));
                label2.TextColor = Color.Black;
                label2.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(label2);

                Grid.SetRow(imageButton, 0);
                // Spanning both rows keeps the button vertically centred beside both labels.
                Grid.SetRowSpan(imageButton, 2);
                Grid.SetColumn(imageButton, 2);
                imageButton.Margin = new Thickness(0.0, 0.0, 4.0, 0.0);
                imageButton.Padding = new Thickness(10.0, 0.0);
                imageButton.BackgroundColor = Color.Transparent;
                imageButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("DeleteFilterCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
                // Unlike the row tap, this passes only the filter's ID.
                imageButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("CampgroundFilter.ID"));
                imageButton.CornerRadius = 18;
                imageButton.HeightRequest = 38.0;
                imageButton.HorizontalOptions = LayoutOptions.Center;
                // Values set directly on the button take precedence over setters in this style for
                // the same properties.
                imageButton.Style = (Style)Application.Current.Resources["image_button_outline_primary"];
                imageButton.VerticalOptions = LayoutOptions.CenterAndExpand;

                fontImageSource.FontFamily = "FontAwesomeRegular";
                fontImageSource.Glyph = "\uF2ED";
                fontImageSource.Size = 25.0;
                // The cast fails if the "Red" resource is not a Color.
                fontImageSource.Color = (Color)Application.Current.Resources["Red"];
                imageButton.Source = fontImageSource;

                // Pressing shrinks the button to 0.8 scale and the Normal state restores 1.0,
                // giving press feedback.
                var visualStateGroup = new VisualStateGroup { Name = "CommonStates" };
                var normalState = new VisualState { Name = "Normal" };
                normalState.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1.0 });
                visualStateGroup.States.Add(normalState);
                var pressedState = new VisualState { Name = "Pressed" };
                pressedState.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 0.8 });
                visualStateGroup.States.Add(pressedState);
                VisualStateManager.GetVisualStateGroups(imageButton).Add(visualStateGroup);

                grid.Children.Add(imageButton);
                root.Children.Add(grid);

                // The separator goes in the root's one-unit second row, under the content grid.
                Grid.SetRow(boxView, 1);
                boxView.BackgroundColor = Color.LightGray;
                boxView.HeightRequest = 1.0;
                boxView.HorizontalOptions = LayoutOptions.FillAndExpand;
                root.Children.Add(boxView);

                return root;
            }
        }
    }
}
