using System;
using Fontawesome;

namespace Renvedor.MobileApplicationV3.Models.Objects.Weather
{
    public class Forecast
    {
        public DateTime Date { get; set; }
        public int DailyHigh { get; set; }
        public int DailyLow { get; set; }
        public int DailyPrecip { get; set; }
        public int DailySnow { get; set; }
        public int WeatherCode { get; set; }
        public string Description { get; set; }
        public string TemperatureUnit { get; set; }
        public DuoToneIcon WeatherFAIcon { get; set; }

        // The chance of snow on a snowy day, else the chance of rain, with its glyph (fa-snowflake, fa-tint).
        public int DisplayPrecip => DailySnow > 0 ? DailySnow : DailyPrecip;
        public string DisplayPrecipIconGlyph => DailySnow > 0 ? "\uf2dc" : "\uf043";
    }
}
