/*
 * Builds the visual row for one segmentation item in a list on the filter page. Tapping anywhere
 * on the row runs the SegmentationCommand of the nearest ancestor FilterPageViewModel, passing the
 * row's own item. A label shows DisplayName and a switch reflects SegmentationSelected, with a
 * one-unit light gray divider below them. The switch style is looked up by key, first in
 * parentValues and then in the application's resources.
 */
using Xamarin.Forms;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Views {

    public partial class FilterPage : global::Xamarin.Forms.ContentPage {

		private sealed partial class SegmentationTemplate {
		  internal object LoadDataTemplate () {
			var rowGrid = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0, 5, 0, 0),
				VerticalOptions = LayoutOptions.Center
			};

			var tapGestureRecognizer = new TapGestureRecognizer();
			// The row's binding context is the item, so the command is found on the nearest
			// ancestor whose binding context is a FilterPageViewModel.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
				new Binding("SegmentationCommand",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			rowGrid.GestureRecognizers.Add(tapGestureRecognizer);

			// The star row takes the content and the fixed one-unit row holds the divider.
			var layoutGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = new GridLength(1) }
				}
			};

			var contentGrid = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(10, 0),
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				},
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			var label = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center
			};
			label.SetBinding(Label.TextProperty, "DisplayName");
			contentGrid.Children.Add(label);

			var filterSwitch = new Switch
			{
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			// Column 1 puts the switch in the right half, while the label keeps the default column
			// 0.
			Grid.SetColumn(filterSwitch, 1);
			filterSwitch.SetBinding(Switch.IsToggledProperty, "SegmentationSelected");
			filterSwitch.Style = (Style)FindResource("switch_primary");
			contentGrid.Children.Add(filterSwitch);

			layoutGrid.Children.Add(contentGrid);

			var divider = new BoxView
			{
				BackgroundColor = Color.LightGray,
				HeightRequest = 1.0,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(divider, 1);
			layoutGrid.Children.Add(divider);

			rowGrid.Children.Add(layoutGrid);
			return rowGrid;
		  }

		  private object FindResource (string key) {
			if (parentValues != null)
			{
				// The first entry whose resources contain the key wins, so the order of
				// parentValues decides precedence.
				foreach (var parent in parentValues)
				{
					var resources = (parent as VisualElement)?.Resources ?? (parent as Application)?.Resources;
					if (resources != null && resources.TryGetValue(key, out var value))
						return value;
				}
			}
			// This indexer throws KeyNotFoundException when the key is not defined.
			return Application.Current.Resources[key];
		  }
		}
    }
}
