/*
 * Turns a weather forecast response into a summary model, and then turns that summary into the
 * view model the screens bind to. Construct only moves fields across, while ConstructViewModel
 * reads the preferred temperature unit, keeps at most four forecasts and rebuilds each forecast
 * and the current condition with a two-colour icon. The icon comes from two lookups applied in
 * order: ConvertWeatherCodeToIcon maps the numeric weather code to an icon code string, and
 * ConvertFAIconToDuoTone maps that string to a DuoToneIcon coloured from the application's
 * resources.
 */
using Fontawesome;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Holds no state, so one instance can serve any number of conversions; the lookup tables are
    /// rebuilt on every call.
    /// </summary>
    public class WeatherFactory
    {
        /// <summary>
        /// Maps field for field with no filtering or conversion, so the summary carries every
        /// forecast the response had; trimming to four happens only later, in ConstructViewModel.
        /// </summary>
        public Models.Objects.Weather.WeatherSummary Construct(Models.Objects.Rest.Response.GetWeatherForecastResponse weatherForecastResponse)
        {
            Models.Objects.Weather.WeatherSummary weatherSummary = new Models.Objects.Weather.WeatherSummary
            {
                Latitude = weatherForecastResponse.Latitude,
                Longitude = weatherForecastResponse.Longitude,
                Location = weatherForecastResponse.Location,
                Forecasts = weatherForecastResponse.Forecasts,
                CurrentConditions = weatherForecastResponse.CurrentConditions
            };
            return weatherSummary;
        }

        /// <summary>
        /// The parameter is a summary, not a raw response, so this is meant to run on the output of
        /// Construct.
        /// </summary>
        public async System.Threading.Tasks.Task<Renvedor.MobileApplicationV3.ViewModels.WeatherSummaryViewModel> ConstructViewModel(Models.Objects.Weather.WeatherSummary weatherForecastResponse)
        {
            // Awaited before the view model is built, because the same unit string is stored on
            // the view model and stamped onto every forecast below.
            string unit = await RenvedorApp.Current.Preferences.PreferredTemperatureUnit();

            // Temperatures are not converted here; only the unit label is attached. For example, a
            // summary with six forecasts yields a view model with the first four, and a summary
            // with null Forecasts yields an empty list, because the null-conditional passes null
            // on to ConstructForecasts.
            Renvedor.MobileApplicationV3.ViewModels.WeatherSummaryViewModel weatherSummaryViewModel = new Renvedor.MobileApplicationV3.ViewModels.WeatherSummaryViewModel
            {
                Latitude = weatherForecastResponse.Latitude,
                Longitude = weatherForecastResponse.Longitude,
                Location = weatherForecastResponse.Location,
                TemperatureUnit = unit,
                Forecasts = ConstructForecasts(weatherForecastResponse.Forecasts?.Take(4).ToList(), unit),
                CurrentConditions = ConstructCurrentConditions(weatherForecastResponse.CurrentConditions)
            };

            // The current condition gets no TemperatureUnit from this method; only the view model
            // and its forecasts carry the unit.
            return weatherSummaryViewModel;
        }

        /// <summary>
        /// Builds new Forecast objects instead of changing the ones passed in, so the summary's own
        /// forecasts keep their original values and have no icon set.
        /// </summary>
        private List<Models.Objects.Weather.Forecast> ConstructForecasts(List<Models.Objects.Weather.Forecast> weatherForecasts, string preferenceTemperatureUnit)
        {
            List<Models.Objects.Weather.Forecast> forecasts = new List<Models.Objects.Weather.Forecast>();
            // A null list gives an empty list, never null, so bindings that enumerate Forecasts do
            // not need to check for null.
            if (weatherForecasts == null)
            {
                return forecasts;
            }

            // Keeps input order, which ConstructViewModel has already cut to the first four
            // entries.
            foreach (Models.Objects.Weather.Forecast weatherForecast in weatherForecasts)
            {
                // The icon is found in two steps: weather code to icon code, then icon code to
                // coloured icon. Both steps fall back to a default when a key is unknown, so an
                // unmapped code still gets an icon.
                forecasts.Add(new Models.Objects.Weather.Forecast
                {
                    DailyHigh = weatherForecast.DailyHigh,
                    DailyLow = weatherForecast.DailyLow,
                    Date = weatherForecast.Date,
                    DailyPrecip = weatherForecast.DailyPrecip,
                    DailySnow = weatherForecast.DailySnow,
                    WeatherCode = weatherForecast.WeatherCode,
                    Description = weatherForecast.Description,
                    TemperatureUnit = preferenceTemperatureUnit,
                    WeatherFAIcon = ConvertFAIconToDuoTone(ConvertWeatherCodeToIcon(weatherForecast.WeatherCode))
                });
            }

            return forecasts;
        }

        /// <summary>
        /// Expects a non-null condition, because every property is read directly from it.
        /// </summary>
        private Models.Objects.Weather.CurrentCondition ConstructCurrentConditions(Models.Objects.Weather.CurrentCondition currentCondition)
        {
            // Copies the condition's fields as they are and adds only the icon, using the same
            // two-step lookup as the forecasts.
            return new Models.Objects.Weather.CurrentCondition
            {
                Date = currentCondition.Date,
                Description = currentCondition.Description,
                Precip = currentCondition.Precip,
                Temperature = currentCondition.Temperature,
                WeatherCode = currentCondition.WeatherCode,
                WeatherFAIcon = ConvertFAIconToDuoTone(ConvertWeatherCodeToIcon(currentCondition.WeatherCode))
            };
        }

        /// <summary>
        /// Each named colour must exist in Application.Current.Resources, because the whole table,
        /// including every colour lookup and cast to Color, is built on each call before any key is
        /// checked.
        /// </summary>
        private DuoToneIcon ConvertFAIconToDuoTone(string iconCode)
        {
            // Every icon code that ConvertWeatherCodeToIcon can return has an entry here, so the
            // fallback below is reached only for strings from some other source.
            IDictionary<string, DuoToneIcon> icons = new Dictionary<string, DuoToneIcon> {
                { "f185", new DuoToneIcon { Icon = "f185", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["Yellow"], SecondaryColor = (Color)Application.Current.Resources["LightYellow"]} },
                { "f6c4", new DuoToneIcon { Icon = "f6c4", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Yellow"]} },
                { "f744", new DuoToneIcon { Icon = "f744", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Gray"]} },
                { "f0c2", new DuoToneIcon { Icon = "f0c2", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["LightGray"]} },
                { "f738", new DuoToneIcon { Icon = "f738", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Blue"]} },
                { "f74e", new DuoToneIcon { Icon = "f74e", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["LightGray"]} },
                { "f742", new DuoToneIcon { Icon = "f742", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Blue"]} },
                { "f741", new DuoToneIcon { Icon = "f741", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Blue"]} },
                { "f76c", new DuoToneIcon { Icon = "f76c", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Yellow"]} },
                { "f73a", new DuoToneIcon { Icon = "f73a", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Blue"]} },
                { "f740", new DuoToneIcon { Icon = "f740", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Blue"]} },
                { "f739", new DuoToneIcon { Icon = "f739", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Blue"]} },
                { "f760", new DuoToneIcon { Icon = "f760", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Gray"]} },
                { "f765", new DuoToneIcon { Icon = "f765", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Yellow"]} },
                { "f764", new DuoToneIcon { Icon = "f764", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Yellow"]} },
                { "f770", new DuoToneIcon { Icon = "f770", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["Gray"], SecondaryColor = (Color)Application.Current.Resources["LightGray"]} },
                { "f72e", new DuoToneIcon { Icon = "f72e", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Gray"]} },
                { "f76f", new DuoToneIcon { Icon = "f76f", Encoding = DuoToneIcon.EncodingStyle.Unicode, PrimaryColor = (Color)Application.Current.Resources["LightGray"], SecondaryColor = (Color)Application.Current.Resources["Gray"]} }
            };

            // An unknown code gets the first entry the dictionary enumerates instead of an
            // exception.
            return icons.ContainsKey(iconCode) ? icons[iconCode] : icons.First().Value;
        }

        /// <summary>
        /// Codes 100 to 118, 120 and 121 are mapped; 119 and anything outside that range use the
        /// fallback.
        /// </summary>
        private string ConvertWeatherCodeToIcon(int weatherCode)
        {
            // Several codes share an icon: 107 and 109 both give "f73a", 114 and 115 both give
            // "f764", and 104 and 120 both give "f738".
            IDictionary<int, string> icons = new Dictionary<int, string> {
                { 100, "f185"},
                { 101, "f6c4"},
                { 102, "f744"},
                { 103, "f0c2"},
                { 104, "f738"},
                { 105, "f74e"},
                { 106, "f742"},
                { 107, "f73a"},
                { 108, "f76c"},
                { 109, "f73a"},
                { 110, "f740"},
                { 111, "f739"},
                { 112, "f760"},
                { 113, "f765"},
                { 114, "f764"},
                { 115, "f764"},
                { 116, "f770"},
                { 117, "f72e"},
                { 118, "f76f"},
                { 120, "f738"},
                { 121, "f741"}
            };

            // An unmapped code such as 119 or 0 gets the first entry the dictionary enumerates.
            // That icon code is then passed to ConvertFAIconToDuoTone, which has a matching key
            // for it.
            return icons.ContainsKey(weatherCode) ? icons[weatherCode] : icons.First().Value;
        }
    }
}
