/*
 * Groups the weather for one place: coordinates, a name, the daily forecasts and the current
 * conditions.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Objects.Weather
{
    public class WeatherSummary
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Location { get; set; }
        public List<Forecast> Forecasts { get; set; }
        public CurrentCondition CurrentConditions { get; set; }
    }
}
