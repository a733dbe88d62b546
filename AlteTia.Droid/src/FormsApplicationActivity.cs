/*
 * Hosts the Xamarin.Forms app after the splash screen. OnCreate initialises Forms, Essentials,
 * analytics, images, ads, theme and dialogs, and grants purchases for one installer. On Android
 * 7.1 and later it subscribes to messenger messages that turn the last shown map entry and dungeon
 * map into dynamic launcher shortcuts. Those shortcuts reopen the app through SplashScreen, which
 * hands their link back here; OnCreate waits for the collectable root to load and then routes the
 * link. The back button pops the Forms stack or needs a second press within a minute to leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using FFImageLoading;
using FFImageLoading.Forms.Platform;
using MvvmCross;
using MvvmCross.Binding.Extensions;
using MvvmCross.Forms.Platforms.Android.Views;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Resources;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Microsoft.AppCenter.Analytics;

namespace AlteTia.Droid
{
    [Activity(Label = "AlteTia", 
        Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", Theme = "@style/AppTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class FormsApplicationActivity : MvxFormsAppCompatActivity
    {
        /// <summary>
        /// Time of the last close-hint toast. It starts at the default DateTime.MinValue, so the
        /// first back press at the root always shows the hint.
        /// </summary>
        DateTime _lastCloseInfoToast;
        /// <summary>
        /// Messenger subscriptions made in OnCreate and disposed in OnDestroy. They are strong
        /// references, so the messenger keeps the handlers alive until they are disposed.
        /// </summary>
        MvvmCross.Plugin.Messenger.MvxSubscriptionToken _mapEntryPopupShownToken;
        MvvmCross.Plugin.Messenger.MvxSubscriptionToken _dungeonMapShownToken;

        protected override async void OnCreate(Bundle bundle)
        {
            // SplashScreen may already have initialised Forms in this process, so this runs only
            // once, with the same flags.
            if (!Forms.IsInitialized)
            {
                Forms.SetFlags(new [] {"SwipeView_Experimental", "RadioButton_Experimental"});
                Forms.Init(this, bundle);
            }

            // Needs to be called before base Oncreate!
            Xamarin.Essentials.Platform.Init(this, bundle);

            Mvx.IoCProvider.Resolve<ICoreService>().StartAppCenter();

            // The Forms AppCompat base reads these layouts during base.OnCreate, so they must be
            // set before it.
            ToolbarResource = Resource.Layout.toolbar;
            TabLayoutResource = Resource.Layout.tabs;

            var appSettings = Mvx.IoCProvider.Resolve<Core.Model.Settings.IAppSettings>();

            // Keep screen on if necessary
            if (appSettings.KeepScreenActive)
            {
                Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            }

            base.OnCreate(bundle);

			// Enable unhandled exception handling to avoid crashes from 
	        // https://github.com/xamarin/Xamarin.Forms/issues/10960
			Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += (s, e) =>
            {
                // Every exception raised through this event is marked handled, not only the one
                // from the linked issue, so none of them ends the process.
                e.Handled = true;
            };

            AuditApp.Android.AndroidPlaystoreAudit.Instance.Run(this);
            
            CachedImageRenderer.Init(true);
            MobileAds.Initialize(this.ApplicationContext, AlteTia.Resources.Metadata.GetAdMobSecret(Device.Android, AlteTia.Resources.Metadata.AdMobType.Rewarded));
            
            // Reloading the last app thees will somehow remove all elements' background, as it is not assigned
            // the droid defaults. Simply re-apply the current theme to get back default values...
            Mvx.IoCProvider.Resolve<IThemeService>().ApplyTheme(Mvx.IoCProvider.Resolve<Core.Model.Settings.IAppSettings>().SelectedAppTheme,  false);
            
            // The factory returns the activity that MainApplication's lifecycle callbacks keep
            // current, so dialogs appear over whichever activity is on top.
            Acr.UserDialogs.UserDialogs.Init(() => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);

            if (PackageManager != null)
            {
                var installerPackageName = PackageManager.GetInstallerPackageName(Android.App.Application.Context.PackageName ?? PackageName ?? string.Empty);
                // The installer name is reported on every creation of this activity.
                Analytics.TrackEvent("Installer package name", new Dictionary<string, string>
                {
                    { "name", installerPackageName }
                });

                // For this one installer, every unlock in the mapping except the ad-removal entry
                // is granted, and ads are removed outright.
                if (installerPackageName == "com.amazon.venezia")
                {
                    var purchasedUnlocks = new HashSet<string>();

                    // Flattens all mapped unlock lists into one sequence. The HashSet drops ids
                    // that appear under more than one mapping entry.
                    foreach (var unlockId in AlteTia.Resources.Metadata.InAppPurchaseUnlockMapping.Select(m => m.Value).SelectMany(entries => entries).Where(u => u != "special:RemoveAds"))
                    {
                        purchasedUnlocks.Add(unlockId);
                    }

                    // Only the counts are compared, so the setting is written only when the
                    // numbers differ, e.g. 5 stored against 7 built.
                    if (appSettings.PurchasedUnlocks.Count != purchasedUnlocks.Count)
                    {
                        appSettings.PurchasedUnlocks = purchasedUnlocks;
                    }

                    if (!appSettings.RemoveAds)
                    {
                        appSettings.RemoveAds = true;
                    }
                }
            }

            // Enable dynamic app icons introduced in Android 7.1 Nougat
            if (Build.VERSION.SdkInt >= BuildVersionCodes.NMr1)
            {
                // Both shortcut subscriptions and the incoming-link routing sit inside this
                // version check, so on older devices OnCreate routes no links.
                var messenger = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>();

                _mapEntryPopupShownToken = messenger.Subscribe<MapEntryPopupShown>(e =>
                {
                    // Entry types other than heart containers and shards keep the app icon.
                    var iconResource = Resource.Drawable.ic_application;

                    switch (e.Entry.Type)
                    {
                        case "heartcontainer":
                            iconResource = Resource.Drawable.ic_map_heart;
                            break;
                        case "triforce":
                            iconResource = Resource.Drawable.ic_map_shard;
                            break;
                    }

                    AddDynamicAppShortcut<MapEntryPopupShown>(iconResource, e.Entry.Name, $"mvx://map/?map={e.Entry.Map}&data={e.Entry.ID}");
                }, MvvmCross.Plugin.Messenger.MvxReference.Strong);

                _dungeonMapShownToken = messenger.Subscribe<DungeonMapShown>(e =>
                {
                    // The label is the localised string keyed "MapName_" plus the map key. A
                    // missing resource gives null, and AddDynamicAppShortcut then falls back to
                    // UNKNOWN.
                    AddDynamicAppShortcut<DungeonMapShown>(Resource.Drawable.ic_map_dungeon, AppResources.ResourceManager.GetString("MapName_" + e.Map.Key), $"mvx://map/?map={e.Map.Key}");
                }, MvvmCross.Plugin.Messenger.MvxReference.Strong);
                
                // Check if any intents arrived
                if (Intent?.Data != null)
                {
                    // The home builds its tabs into the shown page; a link opens once it has loaded.
                    while (!CollectableRootViewModel.IsLoaded) await System.Threading.Tasks.Task.Delay(100);
                    // OnCreate is async void, so the 100 ms polling above hands the UI thread back
                    // after base.OnCreate has finished. Routing resumes only once the root view
                    // model reports it has loaded.
                    try
                    {
                        var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                        var match = Regex.Match(Intent.Data.ToString(), @"(?<protocol>[^:]+):\/\/(?<data>.+)");
                        
                        if (match.Success)
                        {
                            var schema = match.Groups["protocol"].Value.ToLower();
                            // ReSharper disable once UnusedVariable
                            var data = match.Groups["data"].Value.ToLower();
        
                            switch (schema)
                            {
                                // For content links only the last path segment picks the page. It
                                // is compared with its original case, since only schema and data
                                // were lowercased.
                                case "content":
                                    // Link from dynamic shortcut
                                    switch (Intent.Data.LastPathSegment)
                                    {
                                        case "Checklists":
                                            // Goes through NavigateToViewModel so that a locked
                                            // page leads to the purchase screen instead.
                                            NavigateToViewModel<CollectableRootViewModel>();
                                            break;
                                        case "Settings":
                                            NavigateToViewModel<SettingsViewModel>();
                                            break;
                                        // default: Splashscreen already takes care of this
                                    }
                                    break;
                                case "mvx":
                                    // in-application mvx scheme link, e.g. from notification messages
                                    navigationService.Navigate(Intent.Data.ToString());
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                      // Routing errors are reported and swallowed, so a bad link does not stop the
                      // activity's creation.
                      Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            // Disposing unsubscribes the strong handlers, which would otherwise keep this
            // destroyed activity referenced.
            _mapEntryPopupShownToken?.Dispose();
            _mapEntryPopupShownToken = null;
            _dungeonMapShownToken?.Dispose();
            _dungeonMapShownToken = null;

            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void AddDynamicAppShortcut<TMvxMessage>(int iconResource, string name, string url) where TMvxMessage : MvvmCross.Plugin.Messenger.MvxMessage
        {
	        try
	        {
		        var shortcutManager = (ShortcutManager)GetSystemService(Java.Lang.Class.FromType(typeof(ShortcutManager)));
		        var dynamicShortcuts = shortcutManager.DynamicShortcuts;

		        // Check if shortcut already exists
		        var targetID = typeof(TMvxMessage).Name;
		        // The message type name is the shortcut ID, so each message type owns one slot: a
		        // newly shown map entry replaces the previous one instead of adding another.
		        if (dynamicShortcuts.Any(s => s.Id == targetID))
		        {
			        dynamicShortcuts.Remove(dynamicShortcuts.First(s => s.Id == targetID));
		        }

				// Sometimes, location info may be missing. Create a fallback when that occures
				if (string.IsNullOrEmpty(name))
				{
					name = "UNKNOWN";
				}

		        var shortcut = new ShortcutInfo.Builder(this, targetID);
				shortcut.SetIcon(Android.Graphics.Drawables.Icon.CreateWithResource(this, iconResource));
		        shortcut.SetShortLabel(name);
		        shortcut.SetLongLabel(name);
		        // The intent targets SplashScreen, which forwards the link's data to this
		        // activity, where OnCreate's mvx branch routes it.
		        shortcut.SetIntent(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url), this, typeof(SplashScreen)));

		        dynamicShortcuts.Add(shortcut.Build());

		        // SetDynamicShortcuts replaces the whole published set with this edited list.
		        shortcutManager.SetDynamicShortcuts(dynamicShortcuts);
	        }
			catch (Exception e)
	        {
		        Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
	        }
		}

        public override void OnBackPressed()
        {
            try
            {
                // Back is handled inside the app only when the main page is a flyout whose detail
                // is a navigation page holding more than one page. Otherwise the exit logic below
                // runs.
                if (Xamarin.Forms.Application.Current?.MainPage is FlyoutPage flyoutPage)
                {
                    if (flyoutPage.Detail is NavigationPage navigationPage)
                    {
                        if (navigationPage.Pages?.Count() > 1)
                        {
                            // A page whose view model intercepts back and is dirty gets
                            // ShouldNavigateBack instead of a pop. Clean or non-intercepting pages
                            // are simply popped.
                            if (navigationPage.CurrentPage is IMvxPage mvxPage &&
                                mvxPage.ViewModel is IInterceptNavigationViewModel vm &&
                                vm.InterceptBackNavigation && vm.IsDirty)
                            {
                                vm.ShouldNavigateBack();
                            }
                            else
                            {
                                navigationPage.PopAsync();
                            }

                            return;
                        }
                    }
                }

                // Workaround for https://github.com/xamarin/Xamarin.Forms/issues/4899
                if ((DateTime.Now - _lastCloseInfoToast).TotalMinutes > 1)
                {
                    // At the root, the first press only shows a hint and records the time. A
                    // second press within one minute calls the base and leaves, and after that the
                    // hint returns.
                    if (Plugin.CurrentActivity.CrossCurrentActivity.Current?.Activity?.Resources != null)
                        Android.Widget.Toast.MakeText(
                            ApplicationContext,
                            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.toast_close_info),
                            Android.Widget.ToastLength.Short)?.Show();
                    // The time is recorded even when no toast could be shown, so the next press
                    // within a minute still exits.
                    _lastCloseInfoToast = DateTime.Now;
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        public override void OnTrimMemory(TrimMemory level)
        {
            try
            {
                // At every trim level, however mild, this drops FFImageLoading's memory cache and
                // forces a full blocking collection.
                ImageService.Instance.InvalidateMemoryCache();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

                base.OnTrimMemory(level);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        void NavigateToViewModel<TViewModel>() where TViewModel : MvvmCross.ViewModels.IMvxViewModel
        {
            string viewModelName = typeof(TViewModel).Name;

            // Pages not in the default locked list are open. A locked page such as
            // SettingsViewModel needs the unlock id "viewModel:SettingsViewModel" among the
            // purchased ones; without it, the purchase root is shown.
            bool haveUnlocked = !AlteTia.Resources.Metadata.GetDefaultLockedViewModels().Contains(viewModelName);

            if (!haveUnlocked)
            {
                haveUnlocked = Mvx.IoCProvider.Resolve<Core.Model.Settings.IAppSettings>().PurchasedUnlocks.Any(u => u == "viewModel:" + viewModelName);
            }

            var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

            if (haveUnlocked)
            {
                navigationService.Navigate<TViewModel>();
            }
            else {
                navigationService.Navigate<InAppPurchasingRootViewModel>();
            }
        }
    }
}
