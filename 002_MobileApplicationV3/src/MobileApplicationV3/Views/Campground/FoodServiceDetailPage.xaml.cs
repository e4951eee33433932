/*
 * Builds in code the view for one food-service menu item: a grid with a bullet, a bound title, an
 * optional photo, a description and price label, and a nested list of sub-items. Every part is
 * bound by property path to the view's binding context, which needs Title, Photos, Description,
 * Price and SubItems. The photo and the description label change through triggers, not
 * code-behind, so they update whenever the bound item changes. Resources such as the colour and
 * the converters are looked up with FindResource while the view is built, so they must be
 * reachable from this page.
 */
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using LabelHtml.Forms.Plugin.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodServiceDetailPage : ContentPage
    {
        public FoodServiceDetailPage()
        {
            // configureXaml is the only setup the constructor does; menu-item views are built
            // later, one per call to CreateMenuItemView.
            this.configureXaml();

        }

        /// <summary>
        /// Returns a new grid that is not yet attached to the page; all its values come from
        /// bindings, so it shows nothing until a binding context is set.
        /// </summary>
        private View CreateMenuItemView()
        {
            var grid = new Grid();
            // The narrow first column holds only the bullet; the star column takes the remaining
            // width for the text and the sub-items.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Four auto-height rows hold the title, photo, description and sub-items, so a row
            // whose content is hidden or has zero height takes no space.
            for (int row = 0; row < 4; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var bulletLabel = new Label
            {
                FontFamily = "FontAwesomeSolid",
                FontSize = 5,
                Text = "\uF111",
                TextColor = (Color)this.FindResource("Red"),
                VerticalOptions = LayoutOptions.Center
            };
            // The bullet gets no row or column setting, so it sits in row 0, column 0, beside the
            // title.
            grid.Children.Add(bulletLabel);

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            grid.Children.Add(titleLabel);

            // The image starts with zero height and no source; only the trigger below gives it a
            // source and a height of 150.
            var photoImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = true,
                HeightRequest = 0
            };
            Grid.SetRow(photoImage, 1);
            Grid.SetColumnSpan(photoImage, 2);
            // The image is hidden while the Photos count converts to false through the notZero
            // converter.
            photoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Photos.Count", converter: (IValueConverter)this.FindResource("notZero")));
            // When the converted first photo Url equals "true", the relative Url is turned into a
            // full image address with a height query, and the image is shown.
            var photoTrigger = new DataTrigger(typeof(CachedImage))
            {
                Binding = new Binding("Photos[0].Url", converter: (IValueConverter)this.FindResource("notEmpty")),
                Value = "true"
            };
            photoTrigger.Setters.Add(new Setter { Property = CachedImage.SourceProperty, Value = new Binding("Photos[0].Url", stringFormat: "https://renvedor.example{0}?h=250") });
            photoTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            photoTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 150d });
            photoImage.Triggers.Add(photoTrigger);
            grid.Children.Add(photoImage);

            // An HtmlLabel lets the description text carry markup.
            var descriptionLabel = new HtmlLabel
            {
                Margin = new Thickness(10, 0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black
            };
            Grid.SetRow(descriptionLabel, 2);
            Grid.SetColumn(descriptionLabel, 1);

            // The four triggers cover each combination of description and price. For example, with
            // description "Grilled" and price 4.5 under a dollar culture, the text becomes
            // "Grilled - $4.50".
            var descriptionAndPriceTrigger = this.CreateDescriptionPriceTrigger("True", "True");
            descriptionAndPriceTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new MultiBinding
                {
                    StringFormat = "{0} - {1:c}",
                    Bindings = { new Binding("Description"), new Binding("Price") }
                }
            });
            descriptionLabel.Triggers.Add(descriptionAndPriceTrigger);

            var priceOnlyTrigger = this.CreateDescriptionPriceTrigger("False", "True");
            priceOnlyTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("Price", stringFormat: "{0:c}") });
            descriptionLabel.Triggers.Add(priceOnlyTrigger);

            var descriptionOnlyTrigger = this.CreateDescriptionPriceTrigger("True", "False");
            descriptionOnlyTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("Description") });
            descriptionLabel.Triggers.Add(descriptionOnlyTrigger);

            // With neither a description nor a price, the label is hidden and its height is set to
            // zero, so row 2 collapses.
            var emptyTrigger = this.CreateDescriptionPriceTrigger("False", "False");
            emptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            emptyTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            descriptionLabel.Triggers.Add(emptyTrigger);
            grid.Children.Add(descriptionLabel);

            var subItemsLayout = new StackLayout
            {
                Margin = new Thickness(10, 0),
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(subItemsLayout, 3);
            Grid.SetColumn(subItemsLayout, 1);
            // Each sub-item is rendered with CreateMenuSubItemView, and the list is hidden when
            // SubItems has a count of zero.
            subItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SubItems");
            subItemsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SubItems.Count", converter: (IValueConverter)this.FindResource("notZero")));
            BindableLayout.SetItemTemplate(subItemsLayout, new DataTemplate(this.CreateMenuSubItemView));
            grid.Children.Add(subItemsLayout);

            return grid;
        }

        /// <summary>
        /// Builds a label trigger that fires only when both conditions match: the converted
        /// Description must equal hasDescription and the converted Price must equal hasPrice.
        /// Callers add the setters.
        /// </summary>
        private MultiTrigger CreateDescriptionPriceTrigger(string hasDescription, string hasPrice)
        {
            var trigger = new MultiTrigger(typeof(Label));
            trigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Description", converter: (IValueConverter)this.FindResource("notEmpty")),
                Value = hasDescription
            });
            trigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Price", converter: (IValueConverter)this.FindResource("notZeroDecimal")),
                Value = hasPrice
            });
            return trigger;
        }
    }
}
