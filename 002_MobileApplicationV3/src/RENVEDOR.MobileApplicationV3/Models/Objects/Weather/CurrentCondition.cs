/*
 * Holds the current weather at a place: time, text, precipitation, temperature, code and a duotone
 * icon.
 */
using System;
using Fontawesome;

namespace Renvedor.MobileApplicationV3.Models.Objects.Weather
{
    public class CurrentCondition
    {
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public int Precip { get; set; }
        public int Temperature { get; set; }
        public int WeatherCode { get; set; }
        public DuoToneIcon WeatherFAIcon { get; set; }
    }
}
