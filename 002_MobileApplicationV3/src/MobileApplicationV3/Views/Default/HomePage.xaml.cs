/*
 * Builds the home page's weather summary views in code, with every binding resolved against a
 * weather summary view model in the binding context. The card and the detail view share one
 * expander builder. Its header shows location and date, and its expandable body shows the current
 * icon, description and precipitation. The card adds a tap that runs the view model's card
 * command. The detail view adds a forecast list inside the expander body.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class HomePage
    {
		#region Weather Summary
		private View CreateWeatherSummaryCard()
		{
			var card = new Frame();
			// Binding to "." keeps the inherited context, so the tap command and the labels
			// resolve against the same view model.
			card.SetBinding(BindingContextProperty, ".");

			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(WeatherSummaryViewModel.WeatherCardTappedCommand));
			// Hands the view model itself to the command as its argument.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			card.GestureRecognizers.Add(tapGesture);

			// With no extra content, the card shows only current conditions.
			card.Content = CreateWeatherSummaryExpander(null);
			return card;
		}

		private View CreateWeatherSummaryDetail()
		{
			var container = new StackLayout();
			container.SetBinding(BindingContextProperty, ".");

			var forecasts = new CollectionView();
			// The forecast list sits inside the expander body, so forecasts appear only while it
			// is expanded.
			var expander = CreateWeatherSummaryExpander(forecasts);
			forecasts.SetBinding(ItemsView.ItemsSourceProperty, nameof(WeatherSummaryViewModel.Forecasts));

			container.Children.Add(expander);
			return container;
		}

		private Expander CreateWeatherSummaryExpander(View extraContent)
		{
			var expander = new Expander();
			// Two-way binding writes user toggles back to IsExpanded and lets the view model
			// expand or collapse the view.
			expander.SetBinding(Expander.IsExpandedProperty, nameof(WeatherSummaryViewModel.IsExpanded), BindingMode.TwoWay);

			var locationLabel = new Label { FontAttributes = FontAttributes.Bold };
			locationLabel.SetBinding(Label.TextProperty, nameof(WeatherSummaryViewModel.Location));

			var dateLabel = new Label();
			dateLabel.SetBinding(Label.TextProperty, "CurrentConditions.Date", stringFormat: "As of {0:dd MMMM yyyy}");

			expander.Header = new StackLayout
			{
				Children = { locationLabel, dateLabel }
			};

			var iconLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
			iconLabel.SetBinding(Label.TextProperty, "CurrentConditions.WeatherFAIcon.Icon");
			iconLabel.SetBinding(Label.TextColorProperty, "CurrentConditions.WeatherFAIcon.PrimaryColor");

			var iconFrame = new Frame { Padding = 4, HasShadow = false, Content = iconLabel };
			iconFrame.SetBinding(VisualElement.BackgroundColorProperty, "CurrentConditions.WeatherFAIcon.SecondaryColor");

			var descriptionLabel = new Label();
			descriptionLabel.SetBinding(Label.TextProperty, "CurrentConditions.Description");

			var precipLabel = new Label();
			// A Precip of 40 displays as "Precipitation: 40%".
			precipLabel.SetBinding(Label.TextProperty, "CurrentConditions.Precip", stringFormat: "Precipitation: {0}%");

			var content = new StackLayout
			{
				Children = { iconFrame, descriptionLabel, precipLabel }
			};

			if (extraContent != null)
			{
				content.Children.Add(extraContent);
			}

			expander.Content = content;
			return expander;
		}
		#endregion
    }
}
