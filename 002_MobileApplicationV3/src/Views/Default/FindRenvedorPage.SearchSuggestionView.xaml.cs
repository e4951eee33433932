/*
 * Builds, in code, the row template for one search suggestion: a grid with a narrow icon column, a
 * wide content column and a one-unit separator row beneath. Each row's binding context is a
 * suggestion item, and tapping the row runs a command on the ancestor page view model with that
 * item as parameter. A logo and a nearby-count label start hidden and become visible only when
 * both conditions of a shared multi-trigger hold. Colours and the converter come from
 * FindStaticResource, which checks page resources before application resources.
 */
#pragma warning disable 1591

namespace Renvedor.MobileApplicationV3.Views.Default {
    using System;
    using Xamarin.Forms;
    using Renvedor.MobileApplicationV3.ViewModels;
    
    
    public partial class FindRenvedorPage : ContentPage, global::Renvedor.MobileApplicationV3.Models.Interfaces.IHasCollectionView {
        
        /// <summary>
        /// Star widths split the space 1.15 to 8, so the icon column gets about 1.15 / 9.15,
        /// roughly 12.6%, of the width left after padding. The first row takes all height except
        /// the 1-unit absolute row used by the separator.
        /// </summary>
        private View CreateSearchSuggestionView() {
            var grid = new Grid {
                Margin = new Thickness(0, 10),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1.15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) }
                },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) }
                }
            };

            // The command comes from the nearest ancestor whose binding context is a
            // FindRenvedorPageViewModel, not from the row's own item.
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AutoSuggestItemCommand", BindingMode.OneTime,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FindRenvedorPageViewModel))));
            // The "." path makes the command parameter the suggestion item itself.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tap);

            var icon = new Image {
                Margin = new Thickness(0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // One-time bindings read the item once when the context is set; later property changes
            // on the item do not update the row.
            icon.SetBinding(Image.SourceProperty, new Binding("ImageIcon.Source", BindingMode.OneTime));
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var content = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(content, 0);
            Grid.SetColumn(content, 1);

            // Sits first in the horizontal stack, so the logo and nearby label, when shown, follow
            // the location text.
            var locationLabel = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromRgb(70, 72, 89),
                VerticalOptions = LayoutOptions.Center
            };
            locationLabel.SetBinding(Label.TextProperty, new Binding("SearchData.Location", BindingMode.OneTime));
            content.Children.Add(locationLabel);

            var logo = new Image {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                Source = ImageSource.FromFile("renvedor_logo.png"),
                VerticalOptions = LayoutOptions.Center
            };
            // Logo and nearby label get separate triggers from the same factory, so they appear or
            // stay hidden together.
            logo.Triggers.Add(CreateNearbyLocationsTrigger(typeof(Image)));
            content.Children.Add(logo);

            var nearbyLabel = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.FromRgb(70, 72, 89),
                TextType = TextType.Html,
                VerticalOptions = LayoutOptions.Center
            };
            // With NearbyLocations of 3 the text becomes "<b>3 KOAs</b> nearby", and TextType.Html
            // renders the bold tag.
            nearbyLabel.SetBinding(Label.TextProperty, new Binding("SearchData.NearbyLocations", BindingMode.OneTime,
                stringFormat: "<b>{0} KOAs</b> nearby"));
            nearbyLabel.Triggers.Add(CreateNearbyLocationsTrigger(typeof(Label)));
            content.Children.Add(nearbyLabel);

            grid.Children.Add(content);

            var separator = new BoxView {
                BackgroundColor = (Color)FindStaticResource("LightGray"),
                HeightRequest = 1
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }

        /// <summary>
        /// Sets IsVisible to true only while SearchType equals "Location" and the "notZero"
        /// converter's result on NearbyLocations compares equal to "True".
        /// </summary>
        private MultiTrigger CreateNearbyLocationsTrigger(Type targetType) {
            var trigger = new MultiTrigger(targetType);
            trigger.Conditions.Add(new BindingCondition {
                Binding = new Binding("SearchData.SearchType", BindingMode.OneTime),
                Value = "Location"
            });
            trigger.Conditions.Add(new BindingCondition {
                Binding = new Binding("SearchData.NearbyLocations", BindingMode.OneTime, (IValueConverter)FindStaticResource("notZero")),
                Value = "True"
            });
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            return trigger;
        }

        /// <summary>
        /// Page-level resources take precedence over application resources with the same key. If
        /// the page lacks the key, the application dictionary's indexer is used.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
