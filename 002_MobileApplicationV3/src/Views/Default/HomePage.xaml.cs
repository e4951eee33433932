/*
 * Builds, in code, the view for one forecast day: a four-row grid showing the abbreviated day
 * name, a duotone weather icon, the high and low temperatures, and a precipitation icon with a
 * percentage. Each displayed value comes from a binding to a path on the grid's BindingContext and
 * nothing is set from data directly, so the returned view shows nothing until a context is given
 * to it.
 */
using Fontawesome;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class HomePage : ContentPage
    {
        private View CreateForecastDayView()
        {
            var grid = new Grid();
            // The star heights share whatever space the auto row leaves in the ratio 7:8:5; with
            // 200 units left, the day row gets 70, the icon row 80 and the precipitation row 50.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.7, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.8, GridUnitType.Star) });
            // This row sizes itself to the temperature label, so it grows when that text wraps
            // onto a second line.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });

            var dayLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            // The "ddd" format shows Date as an abbreviated day name in the current culture, such
            // as "Mon". The label has no row set, so it sits in row 0.
            dayLabel.SetBinding(Label.TextProperty, new Binding("Date", stringFormat: "{0:ddd}"));
            grid.Children.Add(dayLabel);

            var weatherIcon = new DuoToneIcon();
            Grid.SetRow(weatherIcon, 1);
            weatherIcon.SetValue(DuoToneIcon.HorizontalIconAlignmentProperty, TextAlignment.Center);
            weatherIcon.SetBinding(DuoToneIcon.IconProperty, new Binding("WeatherFAIcon.Icon"));
            weatherIcon.SetValue(DuoToneIcon.IconSizeProperty, 25d);
            weatherIcon.SetBinding(DuoToneIcon.PrimaryColorProperty, new Binding("WeatherFAIcon.PrimaryColor"));
            weatherIcon.SetBinding(DuoToneIcon.SecondaryColorProperty, new Binding("WeatherFAIcon.SecondaryColor"));
            weatherIcon.SetValue(DuoToneIcon.VerticalIconAlignmentProperty, TextAlignment.Center);
            grid.Children.Add(weatherIcon);

            var temperatureLabel = new Label
            {
                Margin = new Thickness(0),
                FontSize = 11d,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black
            };
            Grid.SetRow(temperatureLabel, 2);
            // Index 1 is used twice so one unit value follows both numbers; DailyHigh 21,
            // TemperatureUnit "C" and DailyLow 12 give "21°C / 12°C".
            var temperatureBinding = new MultiBinding { StringFormat = "{0}°{1} / {2}°{1}" };
            temperatureBinding.Bindings.Add(new Binding("DailyHigh"));
            temperatureBinding.Bindings.Add(new Binding("TemperatureUnit"));
            temperatureBinding.Bindings.Add(new Binding("DailyLow"));
            temperatureLabel.SetBinding(Label.TextProperty, temperatureBinding);
            grid.Children.Add(temperatureLabel);

            var precipStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 2d
            };
            Grid.SetRow(precipStack, 3);

            var precipIconSource = new FontImageSource
            {
                FontFamily = "FontAwesomeSolid",
                Size = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            precipIconSource.SetBinding(FontImageSource.GlyphProperty, new Binding("DisplayPrecipIconGlyph", BindingMode.OneWay));
            // The page's own resources are checked first, and the application-level "Blue" is used
            // when the page has no dictionary or lacks the key.
            precipIconSource.Color = Resources != null && Resources.TryGetValue("Blue", out var pageBlue)
                ? (Color)pageBlue
                : (Color)Application.Current.Resources["Blue"];

            var precipIcon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Source = precipIconSource
            };
            precipStack.Children.Add(precipIcon);

            var precipLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            // The format appends a percent sign, so a DisplayPrecip of 40 shows as "40%".
            precipLabel.SetBinding(Label.TextProperty, new Binding("DisplayPrecip", BindingMode.OneWay, stringFormat: "{0}%"));
            precipStack.Children.Add(precipLabel);

            grid.Children.Add(precipStack);
            return grid;
        }
    }
}
