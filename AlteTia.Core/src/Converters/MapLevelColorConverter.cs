/*
 * Chooses a color from the application resources: DefaultTextColor when the bound value is true,
 * and PrimaryDarkColor for false, null or any non-bool value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    public class MapLevelColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool selected && selected)
            {
                return Application.Current.Resources["DefaultTextColor"];
            }
            return Application.Current.Resources["PrimaryDarkColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
