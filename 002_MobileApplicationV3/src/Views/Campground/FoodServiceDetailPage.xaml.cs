/*
 * Builds, in code, the view for one food service menu: a bold title and an HTML description, the
 * menu items, and a divider. Bindings use paths relative to whatever BindingContext the returned
 * view receives. Each menu item's view comes from CreateMenuItemView. Converters and the divider
 * style are found by key through FindResource.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using LabelHtml.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    public partial class FoodServiceDetailPage : ContentPage
    {
        private View CreateMenuView()
        {
            // Two rows size to their content; the third is fixed at height 1 and holds the
            // divider.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };

            var header = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black
            };
            title.SetBinding(Label.TextProperty, nameof(FoodServiceMenu.Title));
            header.Children.Add(title);

            var description = new HtmlLabel
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(HtmlLabel)),
                IsVisible = true,
                TextColor = Color.Black
            };
            Grid.SetRow(description, 1);
            description.SetBinding(Label.TextProperty, nameof(FoodServiceMenu.Description));

            // The "notEmpty" converter's result for Description is compared with the string
            // "False" to decide whether the setter applies.
            var descriptionTrigger = new DataTrigger(typeof(HtmlLabel))
            {
                Binding = new Binding(nameof(FoodServiceMenu.Description), converter: (IValueConverter)FindResource("notEmpty")),
                Value = "False"
            };
            descriptionTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            description.Triggers.Add(descriptionTrigger);
            header.Children.Add(description);

            grid.Children.Add(header);

            var menuItems = new StackLayout();
            Grid.SetRow(menuItems, 1);
            // BindableLayout creates one child per element of MenuItems and rebuilds the children
            // when that source is replaced.
            menuItems.SetBinding(BindableLayout.ItemsSourceProperty, nameof(FoodServiceMenu.MenuItems));
            // Visibility follows MenuItems.Count through the "notZero" converter.
            menuItems.SetBinding(VisualElement.IsVisibleProperty, new Binding("MenuItems.Count", converter: (IValueConverter)FindResource("notZero")));
            // CreateMenuItemView is called once per item to build that item's view.
            BindableLayout.SetItemTemplate(menuItems, new DataTemplate(CreateMenuItemView));
            grid.Children.Add(menuItems);

            var divider = new BoxView
            {
                Style = (Style)FindResource("divider_primary"),
                WidthRequest = 1d
            };
            Grid.SetRow(divider, 2);
            grid.Children.Add(divider);

            return grid;
        }

        /// <summary>
        /// Searches the page's own Resources first, then the application's, so a page key overrides
        /// an app key of the same name. Returns null when neither holds the key, and the callers'
        /// casts then pass null on.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
