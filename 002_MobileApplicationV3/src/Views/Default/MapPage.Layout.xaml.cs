/*
 * Builds the map page's whole view tree in code, layering an AbsoluteLayout from bottom to top: a
 * content grid, a search bar with a suggestion list, a map-type button, a map-type picker and a
 * looping loading animation. It wires taps, clicks and search-text events to the page's handlers.
 */
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using SkiaSharp.Extended.UI.Controls;
using SkiaSharp.Extended.UI.Controls.Converters;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        private ToolbarItem FilterToolbarItem;
        private ContentView cvMap;
        /// <summary>
        /// The list and photo views start hidden in the same grid row as the map grid.
        /// </summary>
        private CollectionView NearbyCampgroundsOverlay, cvCampgroundsList, cvCampgroundsPhoto, autoSuggestListView;
        private StackLayout cvSearchBar, slLabels;
        private SearchBarWhite CampgroundSearchBar;
        private Label ResultsLabel, lMap, lPhoto, lList;
        private BoxView MapHighlightBar, PhotoHighlightBar, ListHighlightBar;
        private Frame cvMapTypesButton, cvMapTypes;
        private Button btnStreet, btnSatellite, btnHybrid, btnTerrain;
        /// <summary>
        /// Added last to the root layout, so it covers every other view.
        /// </summary>
        private SKLottieView LoadingIndicator;

        private void InitializeComponent()
        {
            Title = AppResources._map;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.White;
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
                LoadingPlaceholder = ImageSource.FromFile("renvedor_logo_small.png"),
                Source = ImageSource.FromFile("renvedor_logo_small.png"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 24
            });
            titleView.Children.Add(new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                MinimumWidthRequest = 150,
                Text = AppResources.Campground_Menu_Map
            });
            NavigationPage.SetTitleView(this, titleView);

            FilterToolbarItem = new ToolbarItem();
            FilterToolbarItem.Clicked += Filter_Clicked;
            FilterToolbarItem.IconImageSource = new FontImageSource
            {
                FontFamily = "FontAwesomeRegular",
                Glyph = "\uF0B0",
                Size = Device.GetNamedSize(NamedSize.Large, typeof(FontImageSource)),
                Color = (Color)Application.Current.Resources["Gray"]
            };
            ToolbarItems.Add(FilterToolbarItem);

            var rootLayout = new AbsoluteLayout();

            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            AbsoluteLayout.SetLayoutBounds(contentGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentGrid, AbsoluteLayoutFlags.All);

            var mapGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(135) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(mapGrid, 0);

            cvMap = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRowSpan(cvMap, 3);
            mapGrid.Children.Add(cvMap);

            NearbyCampgroundsOverlay = new CollectionView
            {
                Margin = new Thickness(0),
                HeightRequest = 135,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                IsVisible = true,
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 0,
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.MandatorySingle
                }
            };
            Grid.SetRow(NearbyCampgroundsOverlay, 1);
            var nearbyCampgroundsLoader = new NearbyCampgroundsTemplateLoader { root = this };
            var nearbyCampgroundsTemplate = new DataTemplate(nearbyCampgroundsLoader.LoadDataTemplate);
            nearbyCampgroundsLoader.parentValues = new object[] { nearbyCampgroundsTemplate, NearbyCampgroundsOverlay, mapGrid, contentGrid, rootLayout, this };
            NearbyCampgroundsOverlay.ItemTemplate = nearbyCampgroundsTemplate;
            mapGrid.Children.Add(NearbyCampgroundsOverlay);
            contentGrid.Children.Add(mapGrid);

            cvCampgroundsList = new CollectionView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(cvCampgroundsList, 0);
            var campgroundsListLoader = new CampgroundsListTemplateLoader { root = this };
            var campgroundsListTemplate = new DataTemplate(campgroundsListLoader.LoadDataTemplate);
            campgroundsListLoader.parentValues = new object[] { campgroundsListTemplate, cvCampgroundsList, contentGrid, rootLayout, this };
            cvCampgroundsList.ItemTemplate = campgroundsListTemplate;
            contentGrid.Children.Add(cvCampgroundsList);

            cvCampgroundsPhoto = new CollectionView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(cvCampgroundsPhoto, 0);
            var campgroundsPhotoLoader = new CampgroundsPhotoTemplateLoader { root = this };
            var campgroundsPhotoTemplate = new DataTemplate(campgroundsPhotoLoader.LoadDataTemplate);
            campgroundsPhotoLoader.parentValues = new object[] { campgroundsPhotoTemplate, cvCampgroundsPhoto, contentGrid, rootLayout, this };
            cvCampgroundsPhoto.ItemTemplate = campgroundsPhotoTemplate;
            contentGrid.Children.Add(cvCampgroundsPhoto);

            slLabels = new StackLayout
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            Grid.SetRow(slLabels, 1);
            slLabels.Children.Add(new BoxView
            {
                Style = (Style)Application.Current.Resources["divider_bottom_button"]
            });

            var tabsLayout = new FlexLayout
            {
                Margin = new Thickness(20, 0),
                Padding = new Thickness(0, 10, 0, 5),
                AlignItems = FlexAlignItems.Center,
                BackgroundColor = Color.White,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.SpaceBetween
            };

            var photoTab = new Grid
            {
                Padding = new Thickness(10, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 3
            };
            var photoTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            photoTap.Tapped += lPhoto_Clicked;
            photoTab.GestureRecognizers.Add(photoTap);
            lPhoto = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["label_bottom_button_inactive"],
                Text = AppResources._photo
            };
            photoTab.Children.Add(lPhoto);
            PhotoHighlightBar = new BoxView
            {
                Style = (Style)Application.Current.Resources["highlighter_bottom_button_inactive"]
            };
            photoTab.Children.Add(PhotoHighlightBar);
            tabsLayout.Children.Add(photoTab);

            var listTab = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 3
            };
            var listTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            listTap.Tapped += lList_Clicked;
            listTab.GestureRecognizers.Add(listTap);
            lList = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["label_bottom_button_inactive"],
                Text = AppResources._list
            };
            listTab.Children.Add(lList);
            ListHighlightBar = new BoxView
            {
                Style = (Style)Application.Current.Resources["highlighter_bottom_button_inactive"]
            };
            listTab.Children.Add(ListHighlightBar);
            tabsLayout.Children.Add(listTab);

            var mapTab = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 3
            };
            var mapTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            mapTap.Tapped += lMap_Clicked;
            mapTab.GestureRecognizers.Add(mapTap);
            lMap = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["label_bottom_button_active"],
                Text = AppResources._map
            };
            mapTab.Children.Add(lMap);
            MapHighlightBar = new BoxView
            {
                Style = (Style)Application.Current.Resources["highlighter_bottom_button_active"]
            };
            mapTab.Children.Add(MapHighlightBar);
            tabsLayout.Children.Add(mapTab);

            slLabels.Children.Add(tabsLayout);
            contentGrid.Children.Add(slLabels);
            rootLayout.Children.Add(contentGrid);

            cvSearchBar = new StackLayout
            {
                Padding = new Thickness(0, 20),
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 5,
                VerticalOptions = LayoutOptions.Start
            };
            AbsoluteLayout.SetLayoutBounds(cvSearchBar, new Rectangle(0.5, 0, 0.9, 0.5));
            AbsoluteLayout.SetLayoutFlags(cvSearchBar, AbsoluteLayoutFlags.All);

            var searchFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 20,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            CampgroundSearchBar = new SearchBarWhite
            {
                BackgroundColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(SearchBar)),
                Placeholder = AppResources.FindARenvedor_SearchPlaceholder,
                PlaceholderColor = Color.FromHex("#646B7A"),
                TextColor = Color.FromHex("#464859")
            };
            CampgroundSearchBar.SearchButtonPressed += CampgroundSearchBar_OnSearchButtonPressed;
            CampgroundSearchBar.TextChanged += CampgroundSearchBar_OnTextChanged;
            searchFrame.Content = CampgroundSearchBar;
            cvSearchBar.Children.Add(searchFrame);

            ResultsLabel = new Label
            {
                Margin = new Thickness(10, 0),
                BackgroundColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)Application.Current.Resources["text_body"]
            };
            cvSearchBar.Children.Add(ResultsLabel);

            autoSuggestListView = new CollectionView
            {
                BackgroundColor = Color.White,
                IsVisible = false,
                SelectionMode = SelectionMode.Single
            };
            var autoSuggestLoader = new AutoSuggestTemplateLoader { root = this };
            var autoSuggestTemplate = new DataTemplate(autoSuggestLoader.LoadDataTemplate);
            autoSuggestLoader.parentValues = new object[] { autoSuggestTemplate, autoSuggestListView, cvSearchBar, rootLayout, this };
            autoSuggestListView.ItemTemplate = autoSuggestTemplate;
            cvSearchBar.Children.Add(autoSuggestListView);
            rootLayout.Children.Add(cvSearchBar);

            cvMapTypesButton = new Frame
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 25,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            AbsoluteLayout.SetLayoutBounds(cvMapTypesButton, new Rectangle(1, 0.15, 80, 80));
            AbsoluteLayout.SetLayoutFlags(cvMapTypesButton, AbsoluteLayoutFlags.PositionProportional);
            var mapTypesButton = new Button
            {
                Margin = new Thickness(0),
                Padding = new Thickness(-10),
                BackgroundColor = Color.White,
                FontFamily = "FontAwesomeRegular",
                FontSize = 25,
                HeightRequest = 50,
                Rotation = -45,
                Text = "\uF24D",
                TextColor = Color.Black,
                Visual = VisualMarker.Material,
                WidthRequest = 50
            };
            mapTypesButton.Clicked += MapTypes_Clicked;
            cvMapTypesButton.Content = mapTypesButton;
            rootLayout.Children.Add(cvMapTypesButton);

            cvMapTypes = new Frame
            {
                Margin = new Thickness(0, 70, 10, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Start
            };
            AbsoluteLayout.SetLayoutBounds(cvMapTypes, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cvMapTypes, AbsoluteLayoutFlags.All);
            var mapTypesCloseTap = new TapGestureRecognizer();
            mapTypesCloseTap.Tapped += MapTypesClose_Tapped;
            cvMapTypes.GestureRecognizers.Add(mapTypesCloseTap);

            var mapTypesGrid = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.Start
            };

            var mapTypesHeader = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(mapTypesHeader, 0);
            mapTypesHeader.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Text = AppResources.Map_Types,
                TextColor = Color.Black
            });
            mapTypesHeader.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                HeightRequest = 1,
                Color = Color.Gray
            });
            mapTypesGrid.Children.Add(mapTypesHeader);

            btnStreet = new Button
            {
                StyleId = "btnStreet",
                BackgroundColor = Color.Gray,
                BorderColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                IsEnabled = false,
                Text = AppResources.Map_Street,
                TextColor = Color.Black
            };
            Grid.SetRow(btnStreet, 1);
            btnStreet.Clicked += MapType_Clicked;
            mapTypesGrid.Children.Add(btnStreet);

            btnSatellite = new Button
            {
                StyleId = "btnSatellite",
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Text = AppResources.Map_Satellite,
                TextColor = Color.Black
            };
            Grid.SetRow(btnSatellite, 2);
            btnSatellite.Clicked += MapType_Clicked;
            mapTypesGrid.Children.Add(btnSatellite);

            btnHybrid = new Button
            {
                StyleId = "btnHybrid",
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Text = AppResources.Map_Hybrid,
                TextColor = Color.Black
            };
            Grid.SetRow(btnHybrid, 3);
            btnHybrid.Clicked += MapType_Clicked;
            mapTypesGrid.Children.Add(btnHybrid);

            btnTerrain = new Button
            {
                StyleId = "btnTerrain",
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Text = AppResources.Map_Terrain,
                TextColor = Color.Black
            };
            Grid.SetRow(btnTerrain, 4);
            btnTerrain.Clicked += MapType_Clicked;
            mapTypesGrid.Children.Add(btnTerrain);

            cvMapTypes.Content = mapTypesGrid;
            rootLayout.Children.Add(cvMapTypes);

            LoadingIndicator = new SKLottieView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.75,
                RepeatCount = -1,
                RepeatMode = SKLottieRepeatMode.Restart,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(LoadingIndicator, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(LoadingIndicator, AbsoluteLayoutFlags.All);
            LoadingIndicator.SetValue(SKLottieView.SourceProperty, new SKLottieImageSourceConverter().ConvertFromInvariantString("StartupAnimation.json"));
            rootLayout.Children.Add(LoadingIndicator);

            Content = rootLayout;
        }
    }
}
