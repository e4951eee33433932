/*
 * Builds a startup wizard page in code where the user sets five preferences, each row showing an
 * icon, a header, an explanation and a switch. Each switch's state is bound to a property of a
 * PreferencesViewModel, which is created here and set as the page's binding context. Flipping a
 * switch also runs the view model's toggle command, passing a key that names the preference. The
 * continue button runs the view model's wizard-continue command.
 */
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Renvedor.MobileApplicationV3.Views
{
    public partial class WizardPreferencesPage : ContentPage
    {
        public WizardPreferencesPage()
        {
            _preferencesViewModel = new PreferencesViewModel();
            BindingContext = _preferencesViewModel;

            InitializeComponent();

            // On iOS this keeps the content inside the safe area, clear of the notch and status
            // bar.
            On<iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;
            Visual = VisualMarker.Material;
        }

        /// <summary>
        /// The preferences grid alternates rows. Even rows 0 to 10 are 8-unit divider rows, and odd
        /// rows 1 to 9 hold the five preferences, so each preference must go on an odd row.
        /// </summary>
        private void InitializeComponent()
        {
            var headerImage = new Image
            {
                Aspect = Aspect.AspectFill,
                MinimumHeightRequest = 180,
                Source = "header_thin_d.jpg"
            };
            AbsoluteLayout.SetLayoutBounds(headerImage, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(headerImage, AbsoluteLayoutFlags.All);

            var headerBackground = new AbsoluteLayout
            {
                IsClippedToBounds = true,
                MinimumHeightRequest = 220
            };
            headerBackground.Children.Add(headerImage);

            var logo = new Image
            {
                Margin = new Thickness(0, -50, 0, 0),
                Source = "renvedor_launch_logo.png",
                WidthRequest = 70
            };
            Grid.SetRow(logo, 1);

            var header = new Grid
            {
                HeightRequest = 220,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            header.Children.Add(headerBackground);
            header.Children.Add(logo);

            var title = new Label
            {
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("text_title"),
                Text = AppResources.Wizard_Preferences_Title,
                TextColor = Color.Black
            };

            var introduction = new Label
            {
                Margin = new Thickness(0, 0, 0, 20),
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                Style = GetResource<Style>("text_body"),
                Text = AppResources.Wizard_Preferences_Header_Text,
                TextColor = Color.Black
            };

            var preferences = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 64 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 64 }
                }
            };
            for (int row = 0; row < 11; row++)
            {
                preferences.RowDefinitions.Add(new RowDefinition { Height = row % 2 == 0 ? new GridLength(8) : GridLength.Auto });
            }

            AddDivider(preferences, 0);
            AddPreference(preferences, 1, "\uF8FA",
                AppResources.Wizard_Preferences_Notification_Header,
                AppResources.Notification_National_Message,
                nameof(PreferencesViewModel.IsPushNotificationToggled), "notifications");
            AddDivider(preferences, 2);
            AddPreference(preferences, 3, "\uF3C5",
                AppResources.Preferences_Location_Header,
                AppResources.Preferences_Location_Message,
                nameof(PreferencesViewModel.IsShareLocationToggled), "location");
            AddDivider(preferences, 4);
            AddPreference(preferences, 5, "\uF004",
                AppResources.Wizard_Preferences_Favorites_Header,
                AppResources.Wizard_Preferences_Favorites_Text,
                nameof(PreferencesViewModel.IsFavoritesToggled), "favorites");
            AddDivider(preferences, 6);
            AddPreference(preferences, 7, "\uF071",
                AppResources.Wizard_Preferences_Alerts_Header,
                AppResources.Wizard_Preferences_Alerts_Text,
                nameof(PreferencesViewModel.IsAlertsToggled), "alerts");
            AddDivider(preferences, 8);
            AddPreference(preferences, 9, "\uF1EB",
                AppResources.Wizard_Preferences_Wifi_Header,
                AppResources.Wizard_Preferences_Wifi_Text,
                nameof(PreferencesViewModel.IsWifiOnlyToggled), "wifi");
            AddDivider(preferences, 10);

            var body = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 10),
                Padding = new Thickness(0),
                Spacing = 0
            };
            body.Children.Add(title);
            body.Children.Add(introduction);
            body.Children.Add(preferences);

            var scrolledContent = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            scrolledContent.Children.Add(header);
            scrolledContent.Children.Add(body);

            var continueButton = new Button
            {
                AutomationId = "WizardPage_Preferences_Agree_Button",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Style = GetResource<Style>("button_primary"),
                Text = AppResources._continue,
                ImageSource = new FontImageSource
                {
                    FontFamily = "FontAwesomeRegular",
                    Glyph = "\uF0A9",
                    Size = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Color = Color.White
                }
            };
            continueButton.SetBinding(Button.CommandProperty, nameof(PreferencesViewModel.WizardContinueCommand));

            var root = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                AutomationId = "WizardPage_Preferences"
            };
            root.Children.Add(new ScrollView { Content = scrolledContent });
            root.Children.Add(continueButton);

            Content = root;
        }

        /// <summary>
        /// Draws a divider across all three columns of the given row.
        /// </summary>
        private static void AddDivider(Grid grid, int row)
        {
            var divider = new BoxView { Style = GetResource<Style>("divider_primary") };
            Grid.SetRow(divider, row);
            Grid.SetColumnSpan(divider, 3);
            grid.Children.Add(divider);
        }

        /// <summary>
        /// Fills one row: the icon goes in column 0, the header and text in column 1, and the
        /// switch in column 2.
        /// </summary>
        private static void AddPreference(Grid grid, int row, string glyph, string header, string text, string togglePath, string toggleParameter)
        {
            var icon = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontFamily = "FontAwesomeRegular",
                FontSize = 30,
                HorizontalOptions = LayoutOptions.Center,
                Text = glyph,
                TextColor = GetResource<Color>("Red"),
                VerticalOptions = LayoutOptions.Start
            };
            grid.Children.Add(icon, 0, row);

            var texts = new StackLayout();
            texts.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Style = GetResource<Style>("text_title"),
                Text = header,
                TextColor = Color.Black
            });
            texts.Children.Add(new Label
            {
                Margin = new Thickness(0),
                Style = GetResource<Style>("text_subtext"),
                Text = text,
                TextColor = Color.Black
            });
            grid.Children.Add(texts, 1, row);

            var toggle = new Switch { Style = GetResource<Style>("switch_primary") };
            toggle.SetBinding(Switch.IsToggledProperty, togglePath);

            // When the switch's Toggled event fires, this behavior runs ToggleCommandAsync with
            // the key, so the view model can tell which preference changed.
            var toggleBehavior = new EventToCommandBehavior
            {
                EventName = "Toggled",
                CommandParameter = toggleParameter
            };
            toggleBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(PreferencesViewModel.ToggleCommandAsync));
            toggle.Behaviors.Add(toggleBehavior);
            grid.Children.Add(toggle, 2, row);
        }

        private static T GetResource<T>(string key)
        {
            // Reads from the application-wide resources, so a missing key or a value of another
            // type throws here.
            return (T)Application.Current.Resources[key];
        }
    }
}
