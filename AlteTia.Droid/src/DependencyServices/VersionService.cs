using System.Linq;
using AlteTia.Core.DependencyServices;

namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// App version from the package manifest, OS version from the device info.
    /// </summary>
    public class VersionService : IVersionService
    {
        private static Android.Content.PM.PackageInfo PackageInfo =>
            Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

        public int GetAppVersionCode() => PackageInfo.VersionCode;

        public string GetAppVersion() => PackageInfo.VersionName;

        /// <summary>
        /// Android apps have no app extensions.
        /// </summary>
        public string GetAppExtension() => string.Empty;

        public string GetOSVersion() => Xamarin.Essentials.DeviceInfo.VersionString;

        public bool CheckSystemVersion(int major, int minor)
        {
            var version = GetOSVersion().Split('.').Select(int.Parse).Concat(new[] { 0, 0 }).ToArray();
            return version[0] > major || version[0] == major && version[1] >= minor;
        }

        public bool CanUseInAppPurchases() => true;
    }
}
