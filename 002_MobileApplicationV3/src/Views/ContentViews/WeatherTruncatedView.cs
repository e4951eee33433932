/*
 * Builds the collapsed weather card in code as a vertical stack: location, condition icon,
 * description, temperature and precipitation. Each row is bound by path to the inherited binding
 * context. The stack is kept in the protected Summary field so a subclass can append rows after
 * this constructor runs, as WeatherFullSummaryView does with its forecast row.
 */
using Fontawesome;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    // The weather card's collapsed summary (WeatherCard.xaml): the location and its current conditions.
    public class WeatherTruncatedView : ContentView
    {
        protected readonly StackLayout Summary;

        public WeatherTruncatedView()
        {
            var location = new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            location.SetBinding(Label.TextProperty, "Location");

            var description = new Label { FontSize = 11, TextColor = Color.Black };
            description.SetBinding(Label.TextProperty, "CurrentConditions.Description");

            var temperature = new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            // A temperature of 72 with unit "F" gives "72°F".
            temperature.SetBinding(Label.TextProperty, new MultiBinding
            {
                StringFormat = "{0}°{1}",
                Bindings = { new Binding("CurrentConditions.Temperature"), new Binding("TemperatureUnit") }
            });

            var precip = new Label { FontSize = 11, TextColor = Color.Black };
            precip.SetBinding(Label.TextProperty, "CurrentConditions.Precip", stringFormat: "{0}%");

            Summary = new StackLayout
            {
                Children = { location, CreateIcon("CurrentConditions.WeatherFAIcon", 35d), description, temperature, precip }
            };
            Content = Summary;
        }

        /// <summary>
        /// Binds the glyph and both colors to path plus ".Icon", ".PrimaryColor" and
        /// ".SecondaryColor", so the object at path needs all three, e.g.
        /// "CurrentConditions.WeatherFAIcon.Icon".
        /// </summary>
        protected static DuoToneIcon CreateIcon(string path, double size)
        {
            var icon = new DuoToneIcon { IconSize = size };
            icon.SetBinding(DuoToneIcon.IconProperty, path + ".Icon");
            icon.SetBinding(DuoToneIcon.PrimaryColorProperty, path + ".PrimaryColor");
            icon.SetBinding(DuoToneIcon.SecondaryColorProperty, path + ".SecondaryColor");
            return icon;
        }
    }
}
