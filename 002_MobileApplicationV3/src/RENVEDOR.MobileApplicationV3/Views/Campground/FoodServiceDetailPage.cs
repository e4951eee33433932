/*
 * Shows the menus of one food service at a campground and reports when the page closes.
 */
using System;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    public partial class FoodServiceDetailPage
    {
        public event EventHandler OnClosed;

        /// <summary>
        /// Chains to the parameterless constructor first, then titles the page and binds it to the
        /// food service, which the menu bindings read from.
        /// </summary>
        public FoodServiceDetailPage(string campgroundAlias, FoodService foodService) : this()
        {
            Title = foodService.Title;
            BindingContext = foodService;
        }

        /// <summary>
        /// Builds a scrolling stack whose children come from the bound service's Menus, one
        /// CreateMenuView view per menu.
        /// </summary>
        private void configureXaml()
        {
            var menus = new StackLayout();
            menus.SetBinding(BindableLayout.ItemsSourceProperty, nameof(FoodService.Menus));
            BindableLayout.SetItemTemplate(menus, new DataTemplate(CreateMenuView));

            Content = new ScrollView { Content = menus };
        }

        /// <summary>
        /// Builds one menu line: the title on the left and the price pushed right.
        /// </summary>
        private View CreateMenuSubItemView()
        {
            var title = new Label { TextColor = Color.Black };
            title.SetBinding(Label.TextProperty, nameof(FoodServiceMenuSubItem.Title));

            var price = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Black };
            // The C format shows the price as currency in the current culture; 4.5 shows as $4.50
            // under en-US.
            price.SetBinding(Label.TextProperty, new Binding(nameof(FoodServiceMenuSubItem.Price), stringFormat: "{0:C}"));

            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { title, price } };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Raised after the base handler, each time the page disappears, and not only when it
            // is removed.
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
