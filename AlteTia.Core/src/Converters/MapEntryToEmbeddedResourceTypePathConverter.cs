/*
 * Gives a map entry's Type unchanged while the entry is not done, and with a _done suffix once it
 * is, so finished entries get a distinct resource name. Other values pass through unchanged.
 */
using System;
using System.Globalization;
using AlteTia.Core.Model.Data;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    public class MapEntryToEmbeddedResourceTypePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MapEntry mapEntry)
            {
                if (!mapEntry.IsDone)
                {
                    return mapEntry.Type;
                }
                // For example, a Type of A becomes A_done.
                return mapEntry.Type + "_done";
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
