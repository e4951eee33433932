/*
 * Fetches a short weather forecast for the campground nearest the user's saved nearby location and
 * turns it into a view model. CampgroundsBLL supplies the campgrounds with their distances,
 * BaseClient makes the GET request, and WeatherFactory maps the JSON first into a model and then
 * into a view model. Every failure along the way ends in null rather than an exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Objects.Rest.Response;
using Renvedor.MobileApplicationV3.Models.Rest;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models
{
    public class WeatherBLL
    {
        /// <summary>
        /// Number of forecast days requested from the service, counting from today.
        /// </summary>
        private const int ForecastDays = 4;

        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;

        public WeatherBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;
        }

        // The weather at the campground nearest the nearby location; none while that location is unknown.
        public async Task<WeatherSummaryViewModel> GetWeatherSummaryViewModelAsync()
        {
            var position = await RenvedorApp.Current.Preferences.LocationNearbyLatLong().ConfigureAwait(false);
            if (position.Latitude == 0 || position.Longitude == 0)
            {
                return null;
            }

            // Relies on GetCampgroundsAsync having set DistanceFromCurrentLocation; sorting
            // ascending picks the nearest, and an empty index gives null.
            var campground = (await new CampgroundsBLL(_contentProfile).GetCampgroundsAsync().ConfigureAwait(false)).OrderBy(x => x.DistanceFromCurrentLocation).FirstOrDefault();
            if (campground == null)
            {
                return null;
            }

            try
            {
                var unit = await RenvedorApp.Current.Preferences.PreferredTemperatureUnit().ConfigureAwait(false);
                // Invariant formatting keeps decimal points in the coordinates, e.g. 44.25 rather
                // than 44,25, and writes the date as yyyy-MM-dd.
                var request = FormattableString.Invariant($"{AppSettings.WeatherServicesBaseUrl}/forecast?latitude={campground.Latitude}&longitude={campground.Longitude}&startDate={DateTime.Today:yyyy-MM-dd}&days={ForecastDays}&unit={unit}");
                var httpResponse = await new BaseClient(_deviceProfile, null).GetAsync(request).ConfigureAwait(false);
                // A null response or any non-success status gives null.
                if (httpResponse?.IsSuccessStatusCode != true)
                {
                    return null;
                }

                var forecast = JsonConvert.DeserializeObject<GetWeatherForecastResponse>(await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false));
                var weatherFactory = new WeatherFactory();
                return await weatherFactory.ConstructViewModel(weatherFactory.Construct(forecast)).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
