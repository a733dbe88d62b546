/*
 * Turns a numeric binding parameter into a column width, computed as the parameter times the
 * FlowColumnWidth setting and capped at the screen's shorter side. The fields are static, so the
 * cap computed by the most recently constructed instance applies to every caller of GetValue.
 */
using System;
using System.Globalization;
using MvvmCross;
using AlteTia.Core.Extensions;
using AlteTia.Core.Model.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    public class FlowColumnWidthConverter : IValueConverter
    {
        private static IAppSettings _appSettings;
        private static double _maxValue;
        
        public FlowColumnWidthConverter()
        {
            // Converts the shorter screen side from pixels to device-independent units and
            // subtracts 10; for example, 1080 by 2340 pixels at density 3 gives 360 - 10 = 350.
            _maxValue = Math.Min(DeviceDisplay.MainDisplayInfo.Width, DeviceDisplay.MainDisplayInfo.Height) / (DeviceDisplay.MainDisplayInfo.Density) - 10;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetValue(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        internal static object GetValue(object value, object parameter)
        {
            _appSettings ??= Mvx.IoCProvider.Resolve<IAppSettings>();

            string parameterAsString = parameter?.ToString();

            if (!string.IsNullOrEmpty(parameterAsString) && parameterAsString.IsNumeric())
            {
                // For example, parameter "2" with FlowColumnWidth 200 gives 400, which the screen
                // above caps to 350. Until an instance is constructed, _maxValue is 0, so every
                // result here would be 0.
                return Math.Min(System.Convert.ToDouble(parameterAsString.GetNumeric()) * _appSettings.FlowColumnWidth, _maxValue);
            }
            return value;
        }
    }
}
