/*
 * Maps an integer to one of three configured values depending on whether it is below, equal to, or
 * above MatchValue. Anything that is not an int passes through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using JetBrains.Annotations;

namespace AlteTia.Core.Converters
{
    [PublicAPI]
    public class IntegerToObjectConverter<TType> : IValueConverter
    {
        public int MatchValue { get; set; }
        /// <summary>
        /// When set, a chosen result that is null is replaced by the original input, so an unset
        /// slot leaves the bound value as it was.
        /// </summary>
        public bool ResultOriginalOnValueNull { get; set; }
        public TType BelowValue { get; set; }
        public TType ExactValue { get; set; }
        public TType AboveValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int number)
            {
                // For example, with MatchValue 3, input 1 returns BelowValue, 3 returns
                // ExactValue, and 5 returns AboveValue.
                if (MatchValue > number) // MatchValue is above int
                {
                    return (BelowValue == null && ResultOriginalOnValueNull) ? value : BelowValue;
                }
                if (MatchValue == number) // MatchValue is exact the int
                {
                    return (ExactValue == null && ResultOriginalOnValueNull) ? value : ExactValue;
                }
                if (MatchValue < number) // MatchValue is below int
                {
                    return (AboveValue == null && ResultOriginalOnValueNull) ? value : AboveValue;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
