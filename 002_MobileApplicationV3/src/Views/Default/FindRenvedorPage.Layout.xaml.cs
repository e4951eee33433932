/*
 * Builds the whole page in code: resources and item templates, toolbar buttons, a search bar, a
 * branding backdrop, a white content frame holding recent searches, suggestions and results, and a
 * search-availability button. Nearly every view binds to the binding context by property name, and
 * data triggers on SearchPosition, CurrentScreen and SearchAvailabilityFilter.IsCleared switch row
 * layouts, visibility and the results item template. The templates and converters must be added to
 * Resources before the triggers fetch them through GetResource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Converters;
using IntToBoolConverter = Renvedor.MobileApplicationV3.Converters.IntToBoolConverter;
using Renvedor.MobileApplicationV3.Models.Interfaces;
using Renvedor.MobileApplicationV3.Models.Objects.UI;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class FindRenvedorPage : ContentPage, IHasCollectionView
    {
        private ToolbarItem MapToolbarItem;
        private ToolbarItem FilterToolbarItem;
        private CustomEntry CampgroundSearchBar;
        private Frame FindARenvedorContentGrid;
        private Label RecentSearchesLabel;
        private CollectionView CampgroundResultsCollectionView;

        private void InitializeComponent()
        {
            Title = AppResources.Find_A_Renvedor_Title;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.White;
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            Visual = VisualMarker.Material;

            Resources.Add(new ResourceDictionary
            {
                { "notZero", new IntToBoolConverter() },
                { "IsNotNullOrEmptyConverter", new IsNotNullOrEmptyConverter() },
                { "InvertedBoolConverter", new InvertedBoolConverter() }
            });

            var cardListingTemplate = new DataTemplate();
            ((IDataTemplate)cardListingTemplate).LoadTemplate = new CardListingTemplateLoader
            {
                parentValues = new object[] { cardListingTemplate, this },
                root = this
            }.LoadDataTemplate;
            Resources.Add("CardListing", cardListingTemplate);

            var searchAvailabilityCardTemplate = new DataTemplate();
            ((IDataTemplate)searchAvailabilityCardTemplate).LoadTemplate = new SearchAvailabilityCardTemplateLoader
            {
                parentValues = new object[] { searchAvailabilityCardTemplate, this },
                root = this
            }.LoadDataTemplate;
            Resources.Add("SACard", searchAvailabilityCardTemplate);

            // Toolbar
            MapToolbarItem = new ToolbarItem
            {
                IconImageSource = CreateIcon("\uF5A0", Device.GetNamedSize(NamedSize.Large, typeof(Label)), "Gray")
            };
            MapToolbarItem.SetBinding(MenuItem.CommandProperty, "MapClickedCommand");
            ToolbarItems.Add(MapToolbarItem);

            FilterToolbarItem = new ToolbarItem
            {
                IconImageSource = CreateIcon("\uF0B0", Device.GetNamedSize(NamedSize.Large, typeof(Label)), "Gray")
            };
            FilterToolbarItem.SetBinding(MenuItem.CommandProperty, "FilterClickedCommand");
            ToolbarItems.Add(FilterToolbarItem);

            var rootGrid = new Grid();
            rootGrid.Children.Add(new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                Source = "findakoa_background"
            });

            var mainGrid = new Grid
            {
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("80,*,Auto")
            };
            var compactRowsTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("SearchPosition"),
                Value = "1"
            };
            compactRowsTrigger.Setters.Add(new Setter
            {
                Property = Grid.RowDefinitionsProperty,
                Value = new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,55,Auto")
            });
            mainGrid.Triggers.Add(compactRowsTrigger);
            var defaultRowsTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("SearchPosition"),
                Value = "2"
            };
            defaultRowsTrigger.Setters.Add(new Setter
            {
                Property = Grid.RowDefinitionsProperty,
                Value = new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("80,*,Auto")
            });
            mainGrid.Triggers.Add(defaultRowsTrigger);

            // Search bar
            var searchBarLayout = new StackLayout();
            var searchBarFrame = new Frame
            {
                Margin = new Thickness(10, 15, 10, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 8f,
                HasShadow = false
            };
            var searchBarFrameTap = new TapGestureRecognizer();
            searchBarFrameTap.SetBinding(TapGestureRecognizer.CommandProperty, "SearchBarCommand");
            searchBarFrame.GestureRecognizers.Add(searchBarFrameTap);

            var searchBarGrid = new Grid
            {
                Padding = new Thickness(5, 0),
                BackgroundColor = Color.White,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("25,*,25")
            };
            var searchBarGridTap = new TapGestureRecognizer();
            searchBarGridTap.SetBinding(TapGestureRecognizer.CommandProperty, "SearchBarCommand");
            searchBarGrid.GestureRecognizers.Add(searchBarGridTap);

            searchBarGrid.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = CreateIcon("\uF002", 18d, "Red")
            });

            CampgroundSearchBar = new CustomEntry
            {
                Margin = Device.RuntimePlatform == Device.Android
                    ? new Thickness(0, 0, 0, 10)
                    : Device.RuntimePlatform == Device.iOS ? new Thickness(10, 5) : new Thickness(0),
                BackgroundColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Entry)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderColor = Color.FromRgb(100, 107, 122),
                ReturnType = ReturnType.Search,
                TextColor = GetResource<Color>("DarkGray"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(CampgroundSearchBar, 1);
            CampgroundSearchBar.SetBinding(Entry.TextProperty, "SearchBarText");
            var searchCompletedBehavior = new EventToCommandBehavior { EventName = "Completed" };
            searchCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SearchCommand");
            CampgroundSearchBar.Behaviors.Add(searchCompletedBehavior);
            var stoppedTypingBehavior = new UserStoppedTypingBehavior
            {
                MinimumLengthThreshold = 0,
                ShouldDismissKeyboardAutomatically = false,
                StoppedTypingTimeThreshold = 1000
            };
            stoppedTypingBehavior.SetBinding(UserStoppedTypingBehavior.CommandProperty, "AutoSuggestSearchCommand");
            CampgroundSearchBar.Behaviors.Add(stoppedTypingBehavior);
            searchBarGrid.Children.Add(CampgroundSearchBar);

            var clearSearchImage = new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = CreateIcon("\uF00D", Device.GetNamedSize(NamedSize.Large, typeof(Label)), "LightGray")
            };
            Grid.SetColumn(clearSearchImage, 2);
            var clearSearchTap = new TapGestureRecognizer();
            clearSearchTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearSearchBarCommand");
            clearSearchImage.GestureRecognizers.Add(clearSearchTap);
            searchBarGrid.Children.Add(clearSearchImage);

            searchBarFrame.Content = searchBarGrid;
            searchBarLayout.Children.Add(searchBarFrame);
            mainGrid.Children.Add(searchBarLayout);

            // Background branding
            var brandingGrid = new Grid();
            Grid.SetRow(brandingGrid, 1);
            var brandingInnerGrid = new Grid();
            brandingInnerGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.Black,
                Opacity = 0.2,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            var brandingLayout = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(brandingLayout, true);

            var backgroundTextImage = new Image
            {
                Margin = new Thickness(25),
                Aspect = Aspect.AspectFit,
                Source = "findakoa_background_text.png"
            };
            AutomationProperties.SetHelpText(backgroundTextImage, "Five Hundred Plus Camprounds To Choose From");
            AutomationProperties.SetIsInAccessibleTree(backgroundTextImage, true);
            AutomationProperties.SetName(backgroundTextImage, "Find a RENVEDOR background image");
            brandingLayout.Children.Add(backgroundTextImage);

            var logoImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 75d,
                Source = "renvedor_logo.png"
            };
            AutomationProperties.SetHelpText(logoImage, "RENVEDOR label");
            AutomationProperties.SetIsInAccessibleTree(logoImage, true);
            AutomationProperties.SetName(logoImage, "FindARenvedor_renvedor_logo");
            brandingLayout.Children.Add(logoImage);

            brandingInnerGrid.Children.Add(brandingLayout);
            brandingGrid.Children.Add(brandingInnerGrid);
            mainGrid.Children.Add(brandingGrid);

            // Search content
            FindARenvedorContentGrid = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HasShadow = false
            };
            Grid.SetRow(FindARenvedorContentGrid, 1);
            Grid.SetRowSpan(FindARenvedorContentGrid, 2);
            AddVisibilityTrigger(FindARenvedorContentGrid, "0", false);
            AddVisibilityTrigger(FindARenvedorContentGrid, "1", true);
            AddVisibilityTrigger(FindARenvedorContentGrid, "2", true);
            AddVisibilityTrigger(FindARenvedorContentGrid, "3", true);

            var contentLayout = new StackLayout();

            RecentSearchesLabel = new Label
            {
                Margin = new Thickness(0, 5),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Recent Searches",
                TextColor = Color.Black
            };
            RecentSearchesLabel.SetBinding(IsVisibleProperty, "IsRecentSearchLabelVisible");
            contentLayout.Children.Add(RecentSearchesLabel);

            var recentSearchesCollectionView = new CollectionView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            recentSearchesCollectionView.SetBinding(IsVisibleProperty, "IsRecentSearchVisible");
            recentSearchesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "RecentSearches");
            var recentSearchTemplate = new DataTemplate();
            ((IDataTemplate)recentSearchTemplate).LoadTemplate = new RecentSearchTemplateLoader
            {
                parentValues = new object[] { recentSearchTemplate, recentSearchesCollectionView, contentLayout, FindARenvedorContentGrid, mainGrid, rootGrid, this },
                root = this
            }.LoadDataTemplate;
            recentSearchesCollectionView.ItemTemplate = recentSearchTemplate;
            contentLayout.Children.Add(recentSearchesCollectionView);

            var clearRecentSearchesButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Style = GetResource<Style>("button_outline_primary"),
                Text = "Clear Recent Searches",
                VerticalOptions = LayoutOptions.End
            };
            clearRecentSearchesButton.SetBinding(Button.CommandProperty, new Binding("ClearRecentSearchesCommand", BindingMode.OneTime));
            clearRecentSearchesButton.SetBinding(IsVisibleProperty, "IsRecentSearchLabelVisible");
            contentLayout.Children.Add(clearRecentSearchesButton);

            var autoSuggestCollectionView = new CollectionView
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            autoSuggestCollectionView.SetBinding(IsVisibleProperty, "IsAutoSuggestVisible");
            autoSuggestCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "AutoSuggestionListView");
            var autoSuggestTemplate = new DataTemplate();
            ((IDataTemplate)autoSuggestTemplate).LoadTemplate = new AutoSuggestTemplateLoader
            {
                parentValues = new object[] { autoSuggestTemplate, autoSuggestCollectionView, contentLayout, FindARenvedorContentGrid, mainGrid, rootGrid, this },
                root = this
            }.LoadDataTemplate;
            autoSuggestCollectionView.ItemTemplate = autoSuggestTemplate;
            contentLayout.Children.Add(autoSuggestCollectionView);

            CampgroundResultsCollectionView = new CollectionView
            {
                Margin = new Thickness(0, 10, 0, 0),
                AutomationId = "FindARenvedorPage_Campground_Search_List",
                BackgroundColor = Color.White,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                SelectionMode = SelectionMode.Single,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 5d }
            };
            CampgroundResultsCollectionView.SetBinding(IsVisibleProperty, "IsCampgroundSearchResultsVisible");
            CampgroundResultsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "CampgroundSearchResults");
            CampgroundResultsCollectionView.Scrolled += CollectionView_Scrolled;
            var campgroundResultTemplate = new DataTemplate();
            ((IDataTemplate)campgroundResultTemplate).LoadTemplate = new CampgroundResultTemplateLoader
            {
                parentValues = new object[] { campgroundResultTemplate, CampgroundResultsCollectionView, contentLayout, FindARenvedorContentGrid, mainGrid, rootGrid, this },
                root = this
            }.LoadDataTemplate;
            CampgroundResultsCollectionView.ItemTemplate = campgroundResultTemplate;
            CampgroundResultsCollectionView.Footer = new Grid
            {
                HeightRequest = Device.RuntimePlatform == Device.Android
                    ? 50d
                    : Device.RuntimePlatform == Device.iOS ? 60d : 0d
            };
            var availabilityTemplateTrigger = new DataTrigger(typeof(CollectionView))
            {
                Binding = new Binding("SearchAvailabilityFilter.IsCleared"),
                Value = "False"
            };
            availabilityTemplateTrigger.Setters.Add(new Setter
            {
                Property = ItemsView.ItemTemplateProperty,
                Value = GetResource<DataTemplate>("SACard")
            });
            CampgroundResultsCollectionView.Triggers.Add(availabilityTemplateTrigger);
            var listingTemplateTrigger = new DataTrigger(typeof(CollectionView))
            {
                Binding = new Binding("SearchAvailabilityFilter.IsCleared"),
                Value = "True"
            };
            listingTemplateTrigger.Setters.Add(new Setter
            {
                Property = ItemsView.ItemTemplateProperty,
                Value = GetResource<DataTemplate>("CardListing")
            });
            CampgroundResultsCollectionView.Triggers.Add(listingTemplateTrigger);
            contentLayout.Children.Add(CampgroundResultsCollectionView);

            var resultsErrorLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            resultsErrorLabel.SetBinding(IsVisibleProperty, "IsResultsErrorVisible");
            resultsErrorLabel.SetBinding(Label.TextProperty, "ResultsErrorLabel");
            contentLayout.Children.Add(resultsErrorLabel);

            FindARenvedorContentGrid.Content = contentLayout;
            mainGrid.Children.Add(FindARenvedorContentGrid);

            // Search availability button
            var searchAvailabilityFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(20, 10),
                Style = GetResource<Style>("frame_primary")
            };
            searchAvailabilityFrame.SetBinding(Grid.RowProperty, "SearchPosition");
            searchAvailabilityFrame.SetBinding(IsVisibleProperty, "IsSearchAvailabilityButtonVisible");
            var searchAvailabilityTap = new TapGestureRecognizer();
            searchAvailabilityTap.SetBinding(TapGestureRecognizer.CommandProperty, "SearchAvailabilityTappedCommand");
            searchAvailabilityFrame.GestureRecognizers.Add(searchAvailabilityTap);

            var searchAvailabilityGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,Auto"),
                ColumnSpacing = 10d
            };
            searchAvailabilityGrid.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = CreateIcon("\uF073", Device.GetNamedSize(NamedSize.Default, typeof(Label)), "White")
            });
            var searchAvailabilityLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "SEARCH AVAILABILITY",
                TextColor = GetResource<Color>("White"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(searchAvailabilityLabel, 1);
            searchAvailabilityGrid.Children.Add(searchAvailabilityLabel);

            searchAvailabilityFrame.Content = searchAvailabilityGrid;
            mainGrid.Children.Add(searchAvailabilityFrame);

            rootGrid.Children.Add(mainGrid);
            Content = rootGrid;
        }

        /// <summary>
        /// The colour comes from GetResource, so an unknown colorKey throws while the page is being
        /// built.
        /// </summary>
        private FontImageSource CreateIcon(string glyph, double size, string colorKey)
        {
            return new FontImageSource
            {
                FontFamily = "FontAwesomeRegular",
                Glyph = glyph,
                Size = size,
                Color = GetResource<Color>(colorKey)
            };
        }

        /// <summary>
        /// Hides the frame when CurrentScreen is "0" and shows it for "1" through "3".
        /// </summary>
        private static void AddVisibilityTrigger(Frame frame, string screen, bool isVisible)
        {
            var trigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("CurrentScreen"),
                Value = screen
            };
            trigger.Setters.Add(new Setter
            {
                Property = IsVisibleProperty,
                Value = isVisible
            });
            frame.Triggers.Add(trigger);
        }

        /// <summary>
        /// Looks in the page resources first, then the application resources; a missing key throws,
        /// and so does a value that is not a T.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
