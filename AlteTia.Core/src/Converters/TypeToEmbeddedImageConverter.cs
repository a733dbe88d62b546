/*
 * Turns a value into an image source read from an embedded resource in the AlteTia.Resources
 * assembly, using the path that ResourceAccess gives for the value's text.
 */
using System;
using System.Globalization;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    public class TypeToEmbeddedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToString is called on the value, so a null value throws.
            return ImageSource.FromResource(ResourceAccess.GetIconPathForType(value.ToString()), typeof(ResourceAccess).Assembly);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
