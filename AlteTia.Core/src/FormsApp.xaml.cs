/*
 * Runs app start, sleep and resume housekeeping for settings and in-app unlocks, and offers static
 * helpers that find the page and view model now on screen. On start it counts the launch and
 * re-verifies stored purchase data. It resets the theme and mode when they are no longer unlocked,
 * publishes lifecycle status messages, and starts background requests that verify the device
 * identifier and grant unlocks by affiliate count. The two purchase checks are async void calls
 * that share the static CheckPurchases flag, so while one pass is running, further calls return at
 * once. VerifyPurchase counts network failures inside the stored JSON and removes a product's
 * unlocks after more than five, or at once on a failed verification or any other error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Views;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using AlteTia.Core;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCM = AlteTia.Core.Model.Messages.AppEvent.OccuredEvent;
using PSM = AlteTia.Core.Model.Messages.AppStatus.StatusChange;

namespace AlteTia.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormsApp : MvxFormsApplication
    {
        /// <summary>
        /// True while a purchase verification pass is running. Because the checks are async void,
        /// it can stay true after OnStart or OnResume has returned, until their awaited loop
        /// finishes.
        /// </summary>
        public static bool CheckPurchases { get; private set; }

        /// <summary>
        /// Set by OnStart (in its finally block) and by OnResume, cleared by OnSleep.
        /// </summary>
        public static bool ApplicationLoaded { get; private set; }

        public FormsApp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Works only for a FlyoutPage root whose Detail is a NavigationPage; any other layout
        /// yields null, and the helpers below pass that on as null.
        /// </summary>
        public static NavigationPage GetCurrentNavigationPage()
        {
            if (Application.Current.MainPage is FlyoutPage root
                && root.Detail is NavigationPage navigationPage)
            {
                return navigationPage;
            }
            return null;
        }

        /// <summary>
        /// Returns the top page of the detail navigation stack when it is a TPage, otherwise null.
        /// </summary>
        public static TPage GetCurrentActivePage<TPage>()
            where TPage : Page
        {
            if (GetCurrentNavigationPage()?.CurrentPage is TPage page)
            {
                return page;
            }
            return null;
        }

        /// <summary>
        /// Checks a content page before a tabbed page; for a tabbed page this is the tabbed page's
        /// own view model, as its child pages are not inspected.
        /// </summary>
        public static IMvxViewModel GetCurrentActiveViewModel()
        {
            if (GetCurrentActivePage<MvxContentPage>()?.ViewModel is IMvxViewModel contentViewModel)
            {
                return contentViewModel;
            }
            if (GetCurrentActivePage<MvxTabbedPage>()?.ViewModel is IMvxViewModel tabbedViewModel)
            {
                return tabbedViewModel;
            }
            return null;
        }

        /// <summary>
        /// Same lookup with a type test; returns default(TViewModel) when there is no matching page
        /// or the view model has another type.
        /// </summary>
        public static TViewModel GetCurrentActiveViewModel<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            if (GetCurrentActivePage<MvxContentPage>()?.ViewModel is TViewModel contentViewModel)
            {
                return contentViewModel;
            }
            if (GetCurrentActivePage<MvxTabbedPage>()?.ViewModel is TViewModel tabbedViewModel)
            {
                return tabbedViewModel;
            }
            return default(TViewModel);
        }

        protected override void OnStart()
        {
            try
            {
                // The counter is incremented on start only, never on resume.
                var appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
                appSettings.AppStartCounter++;
                // Both checks run synchronously only up to their first await, so ValidateSettings
                // can run before any deactivation that a network verification later causes.
                CheckAboUnlock(appSettings);
                CheckUnlocks(appSettings);
                ValidateSettings(appSettings);

                base.OnStart();

                var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                // Subscribers get Start after the synchronous settings corrections above.
                messenger.Publish(new AppStatus(this, PSM.Start));

                // Open purchases are acknowledged only with internet access; OnResume tries again.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Mvx.IoCProvider.Resolve<IInAppPurchaseService>().AcknowledgeConsumeOpenPurchases();
                }

                var uniqueId = Mvx.IoCProvider.Resolve<ICoreService>().GetIdentifier();
                var httpClientService = Mvx.IoCProvider.Resolve<IHttpClientService>();
                // This catch sees only exceptions thrown while starting the requests; exceptions
                // inside the continuations stay on their own tasks.
                try
                {
                    // VerifiedUniqueID is stored in settings, so once a verification succeeds,
                    // later starts skip the request.
                    if (!appSettings.VerifiedUniqueID)
                    {
                        // The async continuation awaits the already finished task to read its bool
                        // result.
                        httpClientService.VerifyUniqueID(uniqueId).ContinueWith(async (verfiedTask) =>
                        {
                            if (await verfiedTask)
                            {
                                appSettings.VerifiedUniqueID = true;
                            }
                        });
                    }

                    // Each mapping key is an affiliate-count threshold and every tier with key ≤
                    // count is applied. With count 3 and keys 1 and 5, only the tier for 1 is
                    // granted.
                    httpClientService.GetAffiliateCount(uniqueId).ContinueWith(async (affiCountTask) =>
                    {
                        var affiCount = await affiCountTask;

                        foreach (var AffilUnlock in Metadata.AffiliateUnlockMapping)
                        {
                            if (affiCount >= AffilUnlock.Key)
                            {
                                // The unlock collection is changed locally and assigned back below
                                // so that the setting is stored.
                                var purchUnlocks = appSettings.PurchasedUnlocks;
                                var changed = false;

                                foreach (var AffilUnlockId in AffilUnlock.Value)
                                {
                                    // The special id sets RemoveAds and publishes RemoveAds on
                                    // every start that reaches this tier, even when ads were
                                    // already off.
                                    if (AffilUnlockId == "special:RemoveAds")
                                    {
                                        appSettings.RemoveAds = true;
                                        messenger.Publish(new AppEvent(this, PCM.RemoveAds));
                                    }
                                    else if (purchUnlocks.Add(AffilUnlockId))
                                    {
                                        changed = true;
                                    }
                                }

                                // UnlocksChanged is published only when at least one new id was
                                // added.
                                if (changed)
                                {
                                    appSettings.PurchasedUnlocks = purchUnlocks;
                                    messenger.Publish(new AppEvent(this, PCM.UnlocksChanged));
                                }
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                // Applied after ValidateSettings, which may have reset the theme to its default.
                Mvx.IoCProvider.Resolve<IThemeService>().ApplyTheme(appSettings.SelectedAppTheme, false);

                if (Device.RuntimePlatform == Device.Android && !appSettings.AndroidNavigationTutorialShown)
                {
                    // Polls every 100 ms on a background thread until the root view model reports
                    // it is loaded, then navigates on the main thread.
                    Task.Run(async () =>
                    {
                        while (!CollectableRootViewModel.IsLoaded)
                        {
                            await Task.Delay(100);
                        }

                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            return Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<AndroidNavigationTutorialViewModel>();
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Set in finally, so it is true even when startup threw.
                ApplicationLoaded = true;
            }
        }

        protected override void OnSleep()
        {
            // Cleared before Sleep is published.
            ApplicationLoaded = false;
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AppStatus(this, PSM.Sleep));
        }

        protected override void OnResume()
        {
            // Same checks as OnStart, but without the launch counter, identifier verification,
            // affiliate request, theme or tutorial.
            var appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
            CheckAboUnlock(appSettings);
            CheckUnlocks(appSettings);
            ValidateSettings(appSettings);

            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AppStatus(this, PSM.Resume));
            ApplicationLoaded = true;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Mvx.IoCProvider.Resolve<IInAppPurchaseService>().AcknowledgeConsumeOpenPurchases();
            }
        }

        private void ValidateSettings(IAppSettings appSettings)
        {
            // With nothing purchased, and at least one product in the mapping other than the
            // remove-ads product, the theme is reset to the default stored in DefaultUserValues.
            if (!appSettings.PurchasedUnlocks.Any()
                && Metadata.InAppPurchaseUnlockMapping.Any(e => e.Key != "com.zalvavex.altetia.removeads"))
            {
                appSettings.SelectedAppTheme = (Theme)appSettings.DefaultUserValues["SelectedAppTheme"];
            }

            // Starts from the default locked set and removes each mode named by a purchased
            // unlock. For "mode:X", Split with a limit of 2 gives "X". For "mode:a:b" it gives
            // "a:b".
            var lockedModes = Metadata.GetDefaultLockedModes();

            foreach (var mode in appSettings.PurchasedUnlocks.Where(u => u.StartsWith("mode")))
            {
                var targetMode = mode.Split(new[] { ':' }, 2).Last();
                lockedModes.RemoveWhere(m => m == targetMode);
            }

            // An active mode that is still locked falls back to the default ActiveMode.
            if (lockedModes.Contains(appSettings.ActiveMode))
            {
                appSettings.ActiveMode = appSettings.DefaultUserValues["ActiveMode"].ToString();
            }
        }

        /// <summary>
        /// Runs only for subscription unlocks and verifies only entries whose key is a subscription
        /// product id.
        /// </summary>
        private static async void CheckAboUnlock(IAppSettings appSettings)
        {
            if (appSettings.IsAboUnlock && !CheckPurchases)
            {
                try
                {
                    CheckPurchases = true;
                    // The same dictionary goes to VerifyPurchase, which writes failure counts back
                    // into it and then stores it.
                    var _verifyData = appSettings.UnlockVerifyData;

                    foreach (var data in _verifyData)
                    {
                        if (Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains(data.Key))
                        {
                            // Each stored value is a JSON string. JObject.Parse throws on
                            // malformed text, and that exception ends the loop.
                            var _data = JObject.Parse(data.Value);
                            await VerifyPurchase(appSettings, data.Key, _data, _verifyData);
                        }
                    }
                }
                finally
                {
                    CheckPurchases = false;
                }
            }
        }

        /// <summary>
        /// Runs only when new validation is required and the unlock is not a subscription, and
        /// verifies only entries whose key is not a subscription product id.
        /// </summary>
        private static async void CheckUnlocks(IAppSettings appSettings)
        {
            if (appSettings.RequiresNewPurchaseValidation && !appSettings.IsAboUnlock && !CheckPurchases)
            {
                try
                {
                    CheckPurchases = true;
                    var _verifyData = appSettings.UnlockVerifyData;

                    foreach (var data in _verifyData)
                    {
                        if (!Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains(data.Key))
                        {
                            var _data = JObject.Parse(data.Value);
                            await VerifyPurchase(appSettings, data.Key, _data, _verifyData);
                        }
                    }
                }
                finally
                {
                    CheckPurchases = false;
                }
            }
        }

        /// <summary>
        /// Without internet access it returns without counting a failure. A "bundleId" field
        /// selects the overload that takes it plus a trailing false. Fields that are missing are
        /// passed as empty strings.
        /// </summary>
        private static async Task VerifyPurchase(IAppSettings appSettings, string key, JObject data, SafeDictionary<string, string> verifyData)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return;
                }

                var billing = Mvx.IoCProvider.Resolve<IInAppBillingVerifyPurchaseEx>();
                if (data.ContainsKey("bundleId"))
                {
                    if (!await billing.VerifyPurchase(data["bundleId"].ToString(),
                        data.ContainsKey("signedData") ? data["signedData"].ToString() : string.Empty,
                        data.ContainsKey("signature") ? data["signature"].ToString() : string.Empty,
                        data.ContainsKey("productId") ? data["productId"].ToString() : string.Empty,
                        data.ContainsKey("transactionId") ? data["transactionId"].ToString() : string.Empty,
                        false))
                    {
                        // A verification that returns false removes the product's unlocks at once.
                        DeactivatePurchases(appSettings, key);
                    }
                }
                else
                {
                    if (!await billing.VerifyPurchase(data.ContainsKey("signedData") ? data["signedData"].ToString() : string.Empty,
                        data.ContainsKey("signature") ? data["signature"].ToString() : string.Empty,
                        data.ContainsKey("productId") ? data["productId"].ToString() : string.Empty,
                        data.ContainsKey("transactionId") ? data["transactionId"].ToString() : string.Empty))
                    {
                        DeactivatePurchases(appSettings, key);
                    }
                }
            }
            catch (System.Net.Http.HttpRequestException)
            {
                // Network errors are counted instead of revoking at once. The count lives in the
                // entry's JSON as a string and builds up across runs. The first failure adds "1";
                // a stored "5" becomes "6", passes the > 5 test, and the unlocks are removed.
                if (data.ContainsKey("failedValidations"))
                {
                    var failed = Convert.ToInt32(data["failedValidations"].ToString());
                    data["failedValidations"] = (++failed).ToString();
                }
                else
                {
                    data.Add(new JProperty("failedValidations", (1).ToString()));
                }
                // Writing back to verifyData and reassigning UnlockVerifyData stores the updated
                // count.
                verifyData[key] = data.ToString();
                appSettings.UnlockVerifyData = verifyData;

                if (Convert.ToInt32(data["failedValidations"].ToString()) > 5)
                {
                    Analytics.TrackEvent("Abo validation failed", new Dictionary<string, string>{
                        { "data", data.ToString() }
                    });
                    DeactivatePurchases(appSettings, key);
                }
            }
            catch (TaskCanceledException)
            {
                if (data.ContainsKey("failedValidations"))
                {
                    var failed = Convert.ToInt32(data["failedValidations"].ToString());
                    data["failedValidations"] = (++failed).ToString();
                }
                else
                {
                    data.Add(new JProperty("failedValidations", (1).ToString()));
                }
                verifyData[key] = data.ToString();
                appSettings.UnlockVerifyData = verifyData;

                if (Convert.ToInt32(data["failedValidations"].ToString()) > 5)
                {
                    Analytics.TrackEvent("Abo validation failed", new Dictionary<string, string>{
                        { "data", data.ToString() }
                    });
                    DeactivatePurchases(appSettings, key);
                }
            }
            catch (Exception)
            {
                DeactivatePurchases(appSettings, key);
            }
        }

        /// <summary>
        /// Removes every unlock mapped to the product id, clears RemoveAds for the special id, and
        /// writes the reduced collection back to settings.
        /// </summary>
        private static void DeactivatePurchases(IAppSettings appSettings, string productId)
        {
            var purchUnlocks = appSettings.PurchasedUnlocks;
            foreach (var unlock in Metadata.InAppPurchaseUnlockMapping[productId])
            {
                if (unlock == "special:RemoveAds")
                {
                    appSettings.RemoveAds = false;
                }
                else if (purchUnlocks.Contains(unlock))
                {
                    purchUnlocks.Remove(unlock);
                }
                // Inside the loop, so IsAboUnlock is cleared only when the product maps to at
                // least one unlock.
                appSettings.IsAboUnlock = false;
            }
            appSettings.PurchasedUnlocks = purchUnlocks;
        }
    }
}
