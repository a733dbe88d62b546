/*
 * Turns a numeric value into a visibility flag that is true for non-zero values and false for
 * zero. Types not listed here, such as short, byte or a null value, always count as visible.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    public class NumericValueToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal decimalValue)
            {
                return decimalValue != 0;
            }
            if (value is double doubleValue)
            {
                // Floating values within 0.00001 of zero count as zero, so 0.000005 hides the
                // target while 0.0001 shows it.
                return Math.Abs(doubleValue) > 0.00001;
            }
            if (value is float floatValue)
            {
                return Math.Abs(floatValue) > 0.00001;
            }
            if (value is ulong ulongValue)
            {
                return ulongValue != 0;
            }
            if (value is long longValue)
            {
                return longValue != 0;
            }
            if (value is uint uintValue)
            {
                return uintValue != 0;
            }
            if (value is int intValue)
            {
                return intValue != 0;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
