/*
 * One-way binding converter that is true when a value's text is not blank.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Converters
{
    public class NotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, "" and "  " give false; 0 gives true because "0" is not blank.
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
