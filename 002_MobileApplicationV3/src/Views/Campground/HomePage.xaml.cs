/*
 * Picks label font sizes for the page, dropping one named size step when AccessibilityHelper
 * reports a small device with accessible font sizes, and builds the menu item template whose
 * buttons bind to each item and route clicks to OnHorizontalMenuClicked.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
	public partial class HomePage : ContentPage
	{
		internal static double GetHeadingLabelHeight() =>
			AccessibilityHelper.IsSmallDeviceWithAccessibleFontSizes
				? Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				: Device.GetNamedSize(NamedSize.Large, typeof(Label));

		internal static double GetSubHeadingLabelHeight() =>
			AccessibilityHelper.IsSmallDeviceWithAccessibleFontSizes
				? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				: Device.GetNamedSize(NamedSize.Default, typeof(Label));

		private double GetIconFontSize() =>
			AccessibilityHelper.IsSmallDeviceWithAccessibleFontSizes
				? Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				: Device.GetNamedSize(NamedSize.Large, typeof(Label));

		private double GetTextFontSize() =>
			AccessibilityHelper.IsSmallDeviceWithAccessibleFontSizes
				? Device.GetNamedSize(NamedSize.Micro, typeof(Label))
				: Device.GetNamedSize(NamedSize.Small, typeof(Label));

		private DataTemplate CreateMenuItemTemplate()
		{
			// The factory runs once per displayed item, so each item gets its own Button and
			// handler subscription.
			return new DataTemplate(() =>
			{
				var button = new Button();
				button.Clicked += OnHorizontalMenuClicked;
				// The Clicked handler can read the item's MenuCommand from the button's
				// CommandParameter.
				button.SetBinding(Button.CommandParameterProperty, "MenuCommand");

				object style;
				// The page's own resources win over application resources; if neither holds the
				// key, the button keeps its default style.
				if (Resources.TryGetValue("button_campground_menu", out style)
					|| (Application.Current != null && Application.Current.Resources.TryGetValue("button_campground_menu", out style)))
				{
					button.Style = (Style)style;
				}

				button.SetBinding(Button.TextProperty, "MenuItem");
				button.VerticalOptions = LayoutOptions.Center;
				return button;
			});
		}
	}
}
