using Renvedor.MobileApplicationV3.Models.Objects.Weather;

namespace Renvedor.MobileApplicationV3.Models.Objects.Rest.Response
{
    // The weather service's forecast: the summary's fields as sent.
    public class GetWeatherForecastResponse : WeatherSummary
    {
    }
}
