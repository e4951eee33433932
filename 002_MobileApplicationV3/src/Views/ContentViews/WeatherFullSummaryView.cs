/*
 * Extends the collapsed weather summary by appending a horizontal row bound to the context's
 * Forecasts collection. BindableLayout builds one column from the template for each item. Each
 * column shows the weekday, the day's icon, the high and low with their unit, and the
 * precipitation.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    // The weather card's expanded summary (WeatherCard.xaml): the current conditions, then a day of forecast a column.
    public class WeatherFullSummaryView : WeatherTruncatedView
    {
        public WeatherFullSummaryView()
        {
            var forecasts = new StackLayout { Orientation = StackOrientation.Horizontal };
            forecasts.SetBinding(BindableLayout.ItemsSourceProperty, "Forecasts");
            BindableLayout.SetItemTemplate(forecasts, new DataTemplate(() =>
            {
                var day = new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
                // "{0:ddd}" gives the abbreviated day name in the current culture, such as "Mon".
                day.SetBinding(Label.TextProperty, "Date", stringFormat: "{0:ddd}");

                var temperatures = new Label { FontSize = 11, TextColor = Color.Black };
                // Inside the template these paths resolve against each forecast item, so the item
                // itself must supply TemperatureUnit. A high of 75, unit "F" and low of 58 give
                // "75°F / 58°F".
                temperatures.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "{0}°{1} / {2}°{1}",
                    Bindings = { new Binding("DailyHigh"), new Binding("TemperatureUnit"), new Binding("DailyLow") }
                });

                var precip = new Label { FontSize = 11, TextColor = Color.Black };
                precip.SetBinding(Label.TextProperty, "DisplayPrecip", stringFormat: "{0}%");

                return new StackLayout { Children = { day, CreateIcon("WeatherFAIcon", 25d), temperatures, precip } };
            }));

            Summary.Children.Add(forecasts);
        }
    }
}
