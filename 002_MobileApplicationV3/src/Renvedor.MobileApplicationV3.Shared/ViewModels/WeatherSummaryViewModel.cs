/*
 * Holds one location's weather data for a card and toggles the card between collapsed and expanded
 * when tapped. The tap command flips IsExpanded, whose setter raises the change notification that
 * bindings use to show or hide the details.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Weather;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class WeatherSummaryViewModel : BaseViewModel
    {
        private bool _isExpanded;
        public ICommand WeatherCardTappedCommand { get; }

        public WeatherSummaryViewModel()
        {
            WeatherCardTappedCommand = new Command(WeatherCardTapped);
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Timezone { get; set; }
        public decimal UtcOffset { get; set; }
        public List<Forecast> Forecasts { get; set; }
        public CurrentCondition CurrentConditions { get; set; }
        public string TemperatureUnit { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// The value is read from the app object on every get, and no change notification is raised
        /// here when it changes.
        /// </summary>
        public bool IsAccessibilityFontOn => RenvedorApp.Current.HasAccessibleFonts;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // A notification is raised on every assignment, even when the value is unchanged.
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        private void WeatherCardTapped()
        {
            this.IsExpanded = !this.IsExpanded;
        }
    }
}
