/*
 * The generic form of the string matcher returns MatchingValue when the input equals SearchString
 * and MismatchingValue otherwise, typed as TType. Non-string inputs pass through unchanged.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    [PublicAPI]
    public class StringToObjectConverter<TType> : IValueConverter
    {
        public string SearchString { get; set; }
        public bool IgnoreCase { get; set; } = true;
        public TType MatchingValue { get; set; }
        public TType MismatchingValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string content)
            {
                // string.Compare with the ignore-case flag uses the current culture. A null
                // SearchString never equals a non-null input, so it always yields
                // MismatchingValue.
                return string.Compare(content, SearchString, IgnoreCase) == 0 ? MatchingValue : MismatchingValue;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
