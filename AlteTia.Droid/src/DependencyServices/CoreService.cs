/*
 * Android platform services for the shared core. They cover App Center start-up under the user's
 * privacy choices, a device identifier, swapping the launcher icon through splash-screen
 * components, keeping the screen on, store links, bundled assets and interstitial ads. Most
 * methods stand alone. Several depend on CrossCurrentActivity having a current activity, and
 * GetIdentifier and GetStorageFilePath both work in the LocalApplicationData folder.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Provider;
using Android.Views;
using MvvmCross;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Java.Util;
using Xamarin.Essentials;

namespace AlteTia.Droid.DependencyServices
{
    public class CoreService : ICoreService
    {
        /// <summary>
        /// Nothing starts until the privacy settings have been shown. After that, each service's
        /// enabled state follows its own setting, and App Center starts only with the services that
        /// are allowed. For example, analytics allowed and crashes refused starts App Center with
        /// just Analytics.
        /// </summary>
        public void StartAppCenter()
        {
            var servicesList = new List<Type>();
            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();
            if (!settings.DataPrivacySettingsShown)
                return;

            if (settings.AllowAnalyticsTracking)
                servicesList.Add(typeof(Analytics));
            if (settings.AllowCrashesTracking)
                servicesList.Add(typeof(Crashes));

            // Both enabled flags are set on every call, even for services left out of Start. The
            // returned tasks are not awaited.
            Analytics.SetEnabledAsync(settings.AllowAnalyticsTracking);
            Crashes.SetEnabledAsync(settings.AllowCrashesTracking);

            // If neither service is allowed, App Center is not started at all.
            if (servicesList.Any())
                AppCenter.Start(Metadata.GetAppCenterSecret("Android"), servicesList.ToArray());
        }

        /// <summary>
        /// Builds an identifier that stays the same across launches from a UUID file stored on
        /// first run. On any exception a fresh random UUID is returned, so the value then differs
        /// from call to call.
        /// </summary>
        public string GetIdentifier()
        {
            try
            {
                var appDataDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (!Directory.Exists(appDataDirectory))
                {
                    Directory.CreateDirectory(appDataDirectory);
                }
                var file = Path.Combine(appDataDirectory, Metadata.Identifier);
                // The random UUID is written only when the file is missing. Later calls read the
                // same value back.
                if (!File.Exists(file))
                {
                    using (var sw = new StreamWriter(file))
                    {
                        var uuid = UUID.RandomUUID();
                        sw.Write(uuid.ToString());
                    }
                }

                using (var sr = new StreamReader(file))
                {
                    // If ANDROID_ID is null, Aggregate throws and the catch below returns a random
                    // UUID.
                    var androidId = Settings.Secure.GetString(Application.Context.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
                    // Only the stored UUID's high 64 bits are kept; the low bits come from the
                    // ANDROID_ID hash (Java's String.hashCode; .NET's GetHashCode changes per process).
                    UUID uuid = new UUID(UUID.FromString(sr.ReadToEnd()).MostSignificantBits, androidId.Aggregate(0, (h, c) => h * 31 + c));
                    return uuid.ToString();
                }
            }
            catch (Exception)
            {
                return UUID.RandomUUID().ToString();
            }
        }

        /// <summary>
        /// Each icon is a SplashScreen activity alias. The chosen one is enabled and every other
        /// known icon is disabled. DontKillApp keeps the process running while the components
        /// change.
        /// </summary>
        public void SetAppIcon(string icon)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity?.PackageManager != null)
            {
                var iconIds = new List<string> {"Icon_Default"};
                iconIds.AddRange(Metadata.AlternativeAppIconsFree);
                iconIds.AddRange(Metadata.AlternativeAppIconsWithUnlockRequirement.Select(p => p.Key));
                iconIds.AddRange(
                    Metadata.AlternativeAppIconsWithSpecificUnlockRequirement.Select(p => p.Key));

                // A null or empty icon name falls back to the default icon.
                if (string.IsNullOrEmpty(icon))
                    icon = "Icon_Default";

                // The chosen icon is taken out of the list so it is not disabled again right after
                // being enabled.
                iconIds.RemoveAll(i => i == icon);

                // The component suffix is the icon id without "Icon_" and without underscores. For
                // example, "Icon_Default" becomes "Default", giving the component
                // SplashScreen.Default.
                icon = icon.Replace("Icon_", string.Empty).Replace("_", string.Empty);

                try
                {
                    var activeComponent =
                        new ComponentName(activity,
                            $"com.ZalvaVex.AlteTia.SplashScreen.{icon}");
                    activity.PackageManager.SetComponentEnabledSetting(activeComponent,
                        ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);

                    var disabledComponents = iconIds.Select(i => i.Replace("Icon_", string.Empty).Replace("_", string.Empty));

                    foreach (var comp in disabledComponents)
                    {
                        // Each disable has its own try, so one missing component does not stop the
                        // remaining ones from being disabled.
                        try
                        {
                            var inactiveComponent =
                                new ComponentName(activity,
                                    $"com.ZalvaVex.AlteTia.SplashScreen.{comp}");
                            activity.PackageManager.SetComponentEnabledSetting(inactiveComponent,
                                ComponentEnabledState.Disabled, ComponentEnableOption.DontKillApp);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sets or clears KeepScreenOn on the current activity's window. This assumes there is a
        /// current activity.
        /// </summary>
        public void DisableSleepmode(bool disabled)
        {
            var window = CrossCurrentActivity.Current.Activity.Window ;
            if (disabled)
                window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            else
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }

        public void LaunchDeveloperSiteUrl()
        {
            // The task from TryOpenAsync is not awaited, so the method returns before the link
            // opens.
            Launcher.TryOpenAsync(new Uri("https://play.google.com/store/apps/developer?id=Example+Developer"));
        }

        public void LaunchManageAppSubscriptions()
        {
            Launcher.TryOpenAsync(new Uri("https://play.google.com/store/account/subscriptions"));
        }

        /// <summary>
        /// Reads the bundled libraries.json asset and deserializes it into an array of UsedLibrary.
        /// </summary>
        public IEnumerable<UsedLibrary> GetUsedLibraries()
        {
            using (var reader = new StreamReader(Application.Context.Assets.Open("libraries.json")))
            {
                return JsonConvert.DeserializeObject<UsedLibrary[]>(reader.ReadToEnd());
            }
        }

        public string GetGuideTemplate()
        {
            using (var reader = new StreamReader(Application.Context.Assets.Open("GuideTemplate.htm")))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Every feature value, listed or not, reports false on Android.
        /// </summary>
        public bool IsFeatureAvailable(Feature feature)
        {
            switch (feature)
            {
                case Feature.ChangeAppIcon:
                    return false;
                case Feature.DeviceSearchIndex:
                default:
                    return false;
            }
        }

        public bool IsBetaBuild()
        {
            return false;
        }

        /// <summary>
        /// Availability depends only on whether PackageManager knows the package name. An app that
        /// is not installed makes the lookup throw NameNotFoundException.
        /// </summary>
        public bool AppIsAvailable(string bundleId, string url)
        {
            try
            {
                Application.Context
                    .PackageManager
                    .GetApplicationInfo(bundleId, 0);
                return true;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return false;
            }
        }

        public void UpdateDeviceSearchIndex()
        {
        }

        /// <summary>
        /// Only builds the path. Unlike GetIdentifier, it does not create the folder.
        /// </summary>
        public string GetStorageFilePath(string file)
        {
            var appDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var destinationPath = System.IO.Path.Combine(appDataDirectory, file);
            return destinationPath;
        }

        /// <summary>
        /// Polls every 100 ms until loading finishes. Showing is then posted to the main thread,
        /// and nothing is shown if the load failed.
        /// </summary>
        public async Task ShowInterstitialAd()
        {
            var interstitialAd = new InterstitialAd(CrossCurrentActivity.Current.Activity);
            interstitialAd.AdUnitId = Metadata.GetAdMobSecret("Android", Metadata.AdMobType.Interstitial);
            interstitialAd.LoadAd(new AdRequest.Builder().Build());
            while (interstitialAd.IsLoading)
            {
                await Task.Delay(100);
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (interstitialAd.IsLoaded)
                {
                    interstitialAd.Show();
                } 
            });
        }

        
        /// <summary>
        /// Returns a new empty dictionary on each call, so Android callers get no sponsor entries.
        /// </summary>
        public Dictionary<string, string> GetSponsorInfo()
        {
            return new Dictionary<string, string>();
        }

        public void SetSponsorInfo(Dictionary<string, string> data)
        {

        }
    }
}
