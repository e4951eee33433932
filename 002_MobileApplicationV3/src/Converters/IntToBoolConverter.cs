/*
 * One-way binding converter that maps a number to true when it is not zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Converters
{
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives false; numbers and numeric strings are compared as decimals, so 0.5 gives
            // true; a non-numeric string throws.
            return value != null && System.Convert.ToDecimal(value, culture) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
