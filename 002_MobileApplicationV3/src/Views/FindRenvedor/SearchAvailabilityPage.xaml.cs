/*
 * Builds the item template for a list of children on the availability search page, where each row
 * pairs a child's display text with an age picker. The factory passed to DataTemplate runs once
 * per displayed item, so every row gets its own grids, label and picker. Their binding context is
 * the row's ChildrenViewModel, whose DisplayText and ChildAge properties the controls bind to.
 */
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor
{
    public partial class SearchAvailabilityPage : ContentPage
    {
        private static DataTemplate CreateChildAgeTemplate()
        {
            // The lambda is the template's factory rather than a built view, so no control is
            // shared between rows.
            return new DataTemplate(() =>
            {
                var rowGrid = new Grid
                {
                    Margin = new Thickness(0, 5)
                };

                // Two equal star columns give the label and the picker half of the row width each.
                var contentGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var childLabel = new Label
                {
                    Margin = new Thickness(20, 0, 0, 0),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = (Color)Application.Current.Resources["Black"],
                    VerticalOptions = LayoutOptions.Center
                };
                childLabel.SetBinding(Label.TextProperty, nameof(ChildrenViewModel.DisplayText));
                contentGrid.Children.Add(childLabel);

                var pickerGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 15, 0),
                    HorizontalOptions = LayoutOptions.End
                };
                // The label stays in column 0 by default, while the picker goes into the second
                // column.
                Grid.SetColumn(pickerGrid, 1);

                var agePicker = new Picker
                {
                    Title = "Age",
                    BackgroundColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Picker)),
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)Application.Current.Resources["Black"],
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 90,
                    ItemsSource = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 }
                };
                agePicker.SetBinding(Picker.SelectedItemProperty, nameof(ChildrenViewModel.ChildAge));
                pickerGrid.Children.Add(agePicker);

                contentGrid.Children.Add(pickerGrid);
                rowGrid.Children.Add(contentGrid);

                return rowGrid;
            });
        }
    }
}
