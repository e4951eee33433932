/*
 * Current weather snapshot: a numeric temperature with units, a feels-like reading kept as text, a
 * condition and an icon.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class Weather
    {
        public double Temperature { get; set; }
        public string Units { get; set; }

        /// <summary>
        /// FeelsLikeTemperature is a string while Temperature is a double, so comparing them
        /// requires parsing.
        /// </summary>
        public string FeelsLikeTemperature { get; set; }
        public string FeelsLikeUnits { get; set; }

        public string CurrentCondition { get; set; }
        public string Icon { get; set; }
    }
}
