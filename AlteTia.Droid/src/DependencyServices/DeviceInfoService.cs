using System;
using AlteTia.Core.Services;
using Xamarin.Forms;

namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// A phone without display cut-outs: the safe area has no margins and never changes.
    /// </summary>
    public class DeviceInfoService : IDeviceInfoService
    {
        public event EventHandler DeviceMarginsChanged { add { } remove { } }

        public Thickness GetDeviceMargins() => new Thickness(0);
    }
}
