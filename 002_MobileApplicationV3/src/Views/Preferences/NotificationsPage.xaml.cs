/*
 * Builds the notification preferences page entirely in code. It sets the page chrome and a title
 * view with a logo, then fills a three-column grid. Thin divider rows alternate with setting rows,
 * and each setting row has an icon, a title and message stack, and a switch. Every switch reads
 * its state from a binding-context property and sends a fixed key to that context's
 * ToggledCommand. Row 10 holds the subscribed-campground stack, whose item template comes from a
 * loader given references to the page, grid and scroll view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Resx;
using FFImageLoading.Forms;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    public partial class NotificationsPage : ContentPage
    {
        private StackLayout SubScribedCampgroundStack;

        /// <summary>
        /// Even rows 0–8 are 8-unit dividers and odd rows 1–9 are settings; the columns are 64 for
        /// the icon, star for the text and 61 for the switch.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "IntToBoolConverter", new IntToBoolConverter() }
            };

            Title = AppResources.Preferences_Title;
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            BackgroundColor = Color.White;
            NavigationPage.SetHasBackButton(this, true);
            Visual = VisualMarker.Material;

            var titleView = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            titleView.Children.Add(new CachedImage
            {
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = true,
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.Center,
                LoadingPlaceholder = "renvedor_logo_small.png",
                Source = "renvedor_logo_small.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 24
            });
            titleView.Children.Add(new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                MinimumWidthRequest = 150,
                Text = AppResources.Notification_Settings
            });
            NavigationPage.SetTitleView(this, titleView);

            var grid = new Grid
            {
                Margin = new Thickness(10, 20),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 64 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 61 }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            AddDivider(grid, 0);
            AddIcon(grid, 1, "\uF8FA");
            AddTextStack(grid, 1, AppResources.Notification_National_Title, AppResources.Notification_National_Message);
            AddSwitch(grid, 1, "IsNationalPushNotificationsToggled", "national");

            AddDivider(grid, 2);
            AddIcon(grid, 3, "\uF071");
            AddTextStack(grid, 3, AppResources.Notification_Emergency_Title, AppResources.Notification_Emergency_Message);
            AddSwitch(grid, 3, "IsEmergencyAlertToggled", "emergencies");

            AddDivider(grid, 4);
            AddIcon(grid, 5, "\uF073");
            AddTextStack(grid, 5, AppResources.Notification_Events_Title, AppResources.Notification_Events_Message);
            AddSwitch(grid, 5, "IsFavoritesEventsToggled", "events");

            AddDivider(grid, 6);
            AddIcon(grid, 7, "\uF645");
            AddTextStack(grid, 7, AppResources.Notification_Hot_Deals_Title, AppResources.Notification_Hot_Deals_Message);
            AddSwitch(grid, 7, "IsFavoritiesHotDealsToggled", "hotdeals");

            AddDivider(grid, 8);
            AddIcon(grid, 9, "\uF6BB");
            var campgroundStack = AddTextStack(grid, 9, AppResources.Notification_Campground_Title, AppResources.Notification_Campground_Message);
            var errorLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)GetResource("Red")
            };
            errorLabel.SetBinding(IsVisibleProperty, "IsCampgroundSubscriptionErrorVisible");
            errorLabel.SetBinding(Label.TextProperty, "CampgroundSubscriptionErrorMessage");
            campgroundStack.Children.Add(errorLabel);

            var scrollView = new ScrollView();

            SubScribedCampgroundStack = new StackLayout();
            Grid.SetRow(SubScribedCampgroundStack, 10);
            Grid.SetColumn(SubScribedCampgroundStack, 1);
            Grid.SetColumnSpan(SubScribedCampgroundStack, 2);
            var campgroundTemplateLoader = new SubscribedCampgroundTemplate { root = this };
            var campgroundItemTemplate = new DataTemplate(campgroundTemplateLoader.LoadDataTemplate);
            campgroundTemplateLoader.parentValues = new object[] { campgroundItemTemplate, SubScribedCampgroundStack, grid, scrollView, this };
            BindableLayout.SetItemTemplate(SubScribedCampgroundStack, campgroundItemTemplate);
            grid.Children.Add(SubScribedCampgroundStack);

            scrollView.Content = grid;
            Content = scrollView;
        }

        /// <summary>
        /// Reads the application-wide dictionary, not the page Resources assigned above.
        /// </summary>
        private static object GetResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static void AddDivider(Grid grid, int row)
        {
            var divider = new BoxView
            {
                HeightRequest = 1,
                Style = (Style)GetResource("divider_primary")
            };
            Grid.SetRow(divider, row);
            // Spanning all three columns makes the divider run the full grid width.
            Grid.SetColumnSpan(divider, 3);
            grid.Children.Add(divider);
        }

        private static void AddIcon(Grid grid, int row, string glyph)
        {
            var icon = new FontImageSource
            {
                FontFamily = "FontAwesomeRegular",
                Glyph = glyph,
                Size = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Color = Color.White
            };
            // A corner radius above half of the 30-unit size rounds the badge fully.
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                BackgroundColor = (Color)GetResource("Red"),
                CornerRadius = 25f,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 30,
                Content = new Image { Source = icon }
            };
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, 0);
            grid.Children.Add(frame);
        }

        /// <summary>
        /// The stack is returned so callers can append views, as the campground row does with its
        /// error label.
        /// </summary>
        private static StackLayout AddTextStack(Grid grid, int row, string title, string message)
        {
            var stack = new StackLayout();
            Grid.SetRow(stack, row);
            Grid.SetColumn(stack, 1);

            stack.Children.Add(new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Style = (Style)GetResource("text_title"),
                Text = title,
                TextColor = Color.Black
            });
            stack.Children.Add(new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = (Style)GetResource("text_subtext"),
                Text = message,
                TextColor = Color.Black
            });

            grid.Children.Add(stack);
            return stack;
        }

        private static void AddSwitch(Grid grid, int row, string togglePath, string commandParameter)
        {
            var toggle = new Switch();
            Grid.SetRow(toggle, row);
            Grid.SetColumn(toggle, 2);
            toggle.SetBinding(Switch.IsToggledProperty, togglePath);
            toggle.Style = (Style)GetResource("switch_primary");

            // The command gets only the key (for example "events" for row 5), not the new toggle
            // value, which travels through the separate IsToggled binding.
            var toggledBehavior = new EventToCommandBehavior
            {
                CommandParameter = commandParameter,
                EventName = "Toggled"
            };
            toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ToggledCommand");
            toggle.Behaviors.Add(toggledBehavior);

            grid.Children.Add(toggle);
        }
    }
}
