/*
 * Returns MatchingValue when the bound string equals SearchString and MismatchingValue otherwise.
 * Non-string inputs, null included, pass through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using JetBrains.Annotations;

namespace AlteTia.Core.Converters
{
    [PublicAPI]
    public class StringToObjectConverter : IValueConverter
    {
        public string SearchString { get; set; }
        /// <summary>
        /// Comparison ignores case unless this is set to false.
        /// </summary>
        public bool IgnoreCase { get; set; } = true;
        public object MatchingValue { get; set; }
        public object MismatchingValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string content)
            {
                // string.Compare uses the current culture here. With a null SearchString, every
                // string input counts as a mismatch.
                if (string.Compare(content, SearchString, IgnoreCase) != 0) // No match
                {
                    return MismatchingValue;
                }
                else // Match
                {
                    return MatchingValue;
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
