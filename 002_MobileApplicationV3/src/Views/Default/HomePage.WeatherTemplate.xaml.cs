/*
 * Builds the weather card on the home page in code, as a frame whose height, layout and icon size
 * follow the bound item's IsExpanded and IsAccessibilityFontOn values. LoadWeatherTemplate puts
 * two summaries inside the frame, and only one is visible at a time. The collapsed summary has a
 * location grid beside a conditions grid. The expanded summary adds a divider and a row of
 * forecasts. Colours and styles come from FindResource, which looks in the page's own resources
 * before the application's.
 */
using Fontawesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default 
{
	public partial class HomePage : ContentPage 
	{
		/// <summary>
		/// Returns the frame as an object; every binding inside it resolves against whatever
		/// binding context the frame receives.
		/// </summary>
		private object LoadWeatherTemplate()
		{
			var weather = new Frame
			{
				StyleId = "weather",
				Margin = new Thickness(10, 10, 10, 5),
				Padding = new Thickness(10, 5),
				AutomationId = "Weather_Card",
				BackgroundColor = Color.WhiteSmoke,
				BorderColor = (Color)FindResource("LightGray"),
				CornerRadius = 10,
				HasShadow = false
			};
			// Binding BindingContext to "." re-assigns the inherited context, so the triggers and
			// the tap command below read IsExpanded, IsAccessibilityFontOn and
			// WeatherCardTappedCommand from that same object.
			weather.SetBinding(BindableObject.BindingContextProperty, ".");

			// The card's height is fixed per state rather than measured from content: 195 when
			// expanded and 85 when collapsed.
			var expandedTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("IsExpanded"), Value = true };
			expandedTrigger.Setters.Add(HeightSetter(195));
			weather.Triggers.Add(expandedTrigger);

			var collapsedTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("IsExpanded"), Value = false };
			collapsedTrigger.Setters.Add(HeightSetter(85));
			weather.Triggers.Add(collapsedTrigger);

			// Each multi trigger matches a subset of one plain trigger's cases, so with the
			// accessibility font on, both set HeightRequest: 250 competes with 195, and 99
			// competes with 85.
			var expandedLargeFontTrigger = new MultiTrigger(typeof(Frame));
			expandedLargeFontTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsExpanded"), Value = true });
			expandedLargeFontTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsAccessibilityFontOn"), Value = true });
			expandedLargeFontTrigger.Setters.Add(HeightSetter(250));
			weather.Triggers.Add(expandedLargeFontTrigger);

			var collapsedLargeFontTrigger = new MultiTrigger(typeof(Frame));
			collapsedLargeFontTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsExpanded"), Value = false });
			collapsedLargeFontTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsAccessibilityFontOn"), Value = true });
			collapsedLargeFontTrigger.Setters.Add(HeightSetter(99));
			weather.Triggers.Add(collapsedLargeFontTrigger);

			// The tap only raises the bound command; the card changes height and layout when
			// IsExpanded changes on the bound object.
			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "WeatherCardTappedCommand");
			weather.GestureRecognizers.Add(tapGesture);

			var truncatedSummary = new Grid
			{
				AutomationId = "Weather_Card_Truncated",
				ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
			};
			truncatedSummary.SetBinding(BindableObject.BindingContextProperty, ".");
			// The inverted converter makes this grid visible exactly when fullSummary (bound to
			// IsExpanded directly) is hidden.
			truncatedSummary.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpanded", converter: (IValueConverter)FindResource("InvertedBoolConverter")));
			// A view can have only one parent, so each summary gets its own freshly built location
			// and conditions grids instead of sharing one pair.
			truncatedSummary.Children.Add(CreateLocationGrid());
			truncatedSummary.Children.Add(CreateConditionsGrid(false));

			// The fixed 3-unit middle row holds the divider; the star rows split the remaining
			// height 0.9 to 1.25 between current conditions and forecasts.
			var fullSummary = new Grid
			{
				AutomationId = "Weather_Card_Full_Summary",
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(0.9, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(3) },
					new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) }
				}
			};
			fullSummary.SetBinding(BindableObject.BindingContextProperty, ".");
			fullSummary.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");

			var currentSummary = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() } };
			currentSummary.Children.Add(CreateLocationGrid());
			currentSummary.Children.Add(CreateConditionsGrid(true));
			fullSummary.Children.Add(currentSummary);

			var divider = new BoxView
			{
				Margin = new Thickness(1),
				HeightRequest = 1,
				Style = (Style)FindResource("divider_primary"),
				Color = Color.Black
			};
			Grid.SetRow(divider, 1);
			fullSummary.Children.Add(divider);

			// The negative horizontal margin lets the forecast row extend 5 units past each side
			// of the space it would otherwise get.
			var forecasts = new FlexLayout
			{
				Margin = new Thickness(-5, 0),
				Direction = FlexDirection.Row,
				JustifyContent = FlexJustify.SpaceEvenly
			};
			Grid.SetRow(forecasts, 2);
			forecasts.SetBinding(BindableLayout.ItemsSourceProperty, "Forecasts");
			// Each forecast item is built by LoadForecastTemplate, with the item as its context.
			BindableLayout.SetItemTemplate(forecasts, new DataTemplate(LoadForecastTemplate));
			fullSummary.Children.Add(forecasts);

			weather.Content = new StackLayout { Children = { truncatedSummary, fullSummary } };
			return weather;
		}

		/// <summary>
		/// Static because it uses no page resources, unlike CreateConditionsGrid, which calls
		/// FindResource.
		/// </summary>
		private static Grid CreateLocationGrid()
		{
			var grid = new Grid
			{
				RowDefinitions = { new RowDefinition(), new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) } }
			};

			grid.Children.Add(new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Text = "Currently",
				TextColor = Color.Black
			});

			var location = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.RuntimePlatform == Device.Android
					? Device.GetNamedSize(NamedSize.Body, typeof(Label))
					: Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(location, 1);
			location.SetBinding(Label.TextProperty, "Location");
			grid.Children.Add(location);

			return grid;
		}

		/// <summary>
		/// centerPrecipText is passed as true only for the expanded summary.
		/// </summary>
		private Grid CreateConditionsGrid(bool centerPrecipText)
		{
			var grid = new Grid
			{
				ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
				RowDefinitions =
				{
					new RowDefinition(),
					new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(0.75, GridUnitType.Star) }
				}
			};
			// Places this grid in the right-hand column of whichever summary grid it is added to.
			Grid.SetColumn(grid, 1);

			var date = new Label
			{
				Margin = new Thickness(0),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.End,
				TextColor = Color.Black
			};
			// The date spans both columns but aligns End, so it sits in the top-right while the
			// icon occupies the left of rows 0 and 1.
			Grid.SetColumnSpan(date, 2);
			date.SetBinding(Label.TextProperty, new Binding("CurrentConditions.Date", stringFormat: "{0:MMM d}"));
			grid.Children.Add(date);

			var icon = new DuoToneIcon();
			Grid.SetRow(icon, 0);
			Grid.SetRowSpan(icon, 2);
			Grid.SetColumn(icon, 0);
			icon.SetValue(DuoToneIcon.HorizontalIconAlignmentProperty, TextAlignment.Center);
			icon.SetBinding(DuoToneIcon.IconProperty, "CurrentConditions.WeatherFAIcon.Icon");
			icon.SetValue(DuoToneIcon.IconSizeProperty, 35d);
			icon.SetBinding(DuoToneIcon.PrimaryColorProperty, "CurrentConditions.WeatherFAIcon.PrimaryColor");
			icon.SetBinding(DuoToneIcon.SecondaryColorProperty, "CurrentConditions.WeatherFAIcon.SecondaryColor");
			icon.SetValue(DuoToneIcon.VerticalIconAlignmentProperty, TextAlignment.End);
			// With the accessibility font on, the icon shrinks from 35 to 30, leaving room for
			// larger text.
			var largeFontTrigger = new DataTrigger(typeof(DuoToneIcon)) { Binding = new Binding("IsAccessibilityFontOn"), Value = true };
			largeFontTrigger.Setters.Add(new Setter { Property = DuoToneIcon.IconSizeProperty, Value = 30d });
			icon.Triggers.Add(largeFontTrigger);
			grid.Children.Add(icon);

			var description = new Label
			{
				FontSize = 11,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.Black
			};
			Grid.SetRow(description, 2);
			Grid.SetColumn(description, 0);
			description.SetBinding(Label.TextProperty, "CurrentConditions.Description");
			grid.Children.Add(description);

			var temperature = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.End,
				TextColor = Color.Black
			};
			Grid.SetRow(temperature, 1);
			Grid.SetColumn(temperature, 1);
			// Joins the two values with a degree sign, so a Temperature of 72 and a
			// TemperatureUnit of "F" display as "72°F".
			temperature.SetBinding(Label.TextProperty, new MultiBinding
			{
				StringFormat = "{0}°{1}",
				Bindings =
				{
					new Binding("CurrentConditions.Temperature"),
					new Binding("TemperatureUnit")
				}
			});
			grid.Children.Add(temperature);

			var precip = new StackLayout
			{
				HorizontalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal
			};
			Grid.SetRow(precip, 2);
			Grid.SetColumn(precip, 1);

			precip.Children.Add(new Image
			{
				VerticalOptions = LayoutOptions.Center,
				Source = new FontImageSource
				{
					FontFamily = "FontAwesomeSolid",
					Glyph = "\uF043",
					Size = Device.GetNamedSize(NamedSize.Micro, typeof(FontImageSource)),
					Color = (Color)FindResource("Blue")
				}
			});

			var precipText = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center
			};
			if (centerPrecipText)
				precipText.HorizontalTextAlignment = TextAlignment.Center;
			// A Precip of 40 displays as "40%".
			precipText.SetBinding(Label.TextProperty, new Binding("CurrentConditions.Precip", stringFormat: "{0}%"));
			precip.Children.Add(precipText);

			grid.Children.Add(precip);
			return grid;
		}

		private static Setter HeightSetter(double height)
		{
			return new Setter { Property = VisualElement.HeightRequestProperty, Value = height };
		}

		/// <summary>
		/// The page's own dictionary is checked first, so a key defined there overrides the
		/// application-wide entry. Callers cast the result directly, so the stored value must
		/// already have the expected type.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
