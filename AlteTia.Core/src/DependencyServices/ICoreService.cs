/*
 * Gathers the platform-dependent operations the shared code calls, from device settings and links
 * to feature checks, storage paths, ads and stored sponsor details. The Feature values
 * ChangeAppIcon and DeviceSearchIndex mirror SetAppIcon and UpdateDeviceSearchIndex and are
 * queried through IsFeatureAvailable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.DependencyServices {
    public interface ICoreService {
        void StartAppCenter();

        string GetIdentifier();

        void SetAppIcon(string icon);

        void DisableSleepmode(bool disabled);

        void LaunchDeveloperSiteUrl();

        void LaunchManageAppSubscriptions();

        IEnumerable<UsedLibrary> GetUsedLibraries();

        string GetGuideTemplate();

        bool IsFeatureAvailable(Feature feature);

        bool IsBetaBuild();

        bool AppIsAvailable(string bundleId, string url);

        void UpdateDeviceSearchIndex();

        string GetStorageFilePath(string file);

        Task ShowInterstitialAd();

        /// <summary>
        /// Sponsor details are stored and read back as string key-value pairs.
        /// </summary>
        void SetSponsorInfo(Dictionary<string, string> data);
        Dictionary<string, string> GetSponsorInfo();
    }
}
