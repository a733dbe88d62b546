/*
 * Reports app and OS version data and checks the system version and in-app purchase support.
 */
namespace AlteTia.Core.DependencyServices {
    public interface IVersionService {
        int GetAppVersionCode();

        string GetAppVersion();

        string GetAppExtension();

        string GetOSVersion();

        bool CheckSystemVersion(int major, int minor);

        bool CanUseInAppPurchases();
    }
}
