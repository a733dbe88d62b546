/*
 * Picks the first screens at launch and watches navigation for the rest of the app's run. When a
 * migration is pending, it shows a blank screen and then the migration screen. Otherwise it opens
 * the master-detail shell and the collectable screen, then shows the privacy and terms screens
 * once that screen reports it is loaded. The constructor hooks a WillNavigate check that blocks
 * locked view models unless bought and redirects to the purchase screen. Unless ads were removed,
 * counters for certain screen changes and map-entry popups trigger interstitial ads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mapsui.UI.Forms;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using Xamarin.Essentials;


namespace AlteTia.Core
{
    public class AppStart : MvxAppStart
    {
        // Injected properties
        private readonly IAppSettings _settings;
        private readonly IMvxMessenger _messenger;
        private readonly IMigrationService _migrationService;
        private readonly IMapDatabaseRepository _mapDatabaseRepository;

        // Locally used properties
        private readonly HashSet<string> _defaultLockedViewModels;

        private List<Type> _interstitialAdTriggerViewModels;

        /// <summary>
        /// Kept so OnMapEntryPopupShown can unsubscribe itself later; it stays null when ads were
        /// already removed at construction.
        /// </summary>
        private MvxSubscriptionToken _popupShownSubscriptionToken;

        /// <summary>
        /// counter to check when we should show ad
        /// </summary>
        private ulong _navigationCounter;
        /// <summary>
        /// counter to check when we should show ad
        /// </summary>
        private ulong _popupShownCounter;

        public AppStart(
            IMvxApplication application, IMvxMessenger messenger, IAppSettings settings, IMigrationService migrationService,
            IMvxNavigationService navigationService, IMapDatabaseRepository mapDatabaseRepository)
            : base(application, navigationService)
        {
            _settings = settings;
            _messenger = messenger;
            _migrationService = migrationService;
            _mapDatabaseRepository = mapDatabaseRepository;

            // Holds type names, matched in OnWillNavigate against the Name of the target view
            // model's type.
            _defaultLockedViewModels = Metadata.GetDefaultLockedViewModels();

            // The lock check is always hooked, while the ad handlers below are hooked only if ads
            // were not removed when the app started.
            NavigationService.WillNavigate += OnWillNavigate;
            if (!_settings.RemoveAds)
            {
                NavigationService.DidNavigate += OnDidNavigate;
                _popupShownSubscriptionToken = messenger.Subscribe<MapEntryPopupShown>(OnMapEntryPopupShown);
            }

            // The static GPU flag is read from settings only here, at startup.
            MapControl.UseGPU = settings.RenderMapWithGPU;
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            // The migration path skips the app content and the purchase restore.
            if (_migrationService.IsMigrationNecessary())
            {
                await NavigationService.Navigate<BlankViewModel>();
                await NavigationService.Navigate<MigrationViewModel>();
            }
            else
            {
                try
                {
                    await NavigateToAppContent();

                    // The restore runs after the content navigation, and any failure in either is
                    // reported to Crashes.TrackError instead of being rethrown.
                    if (_migrationService.RestorePurchasesRequired())
                    {
                        await Mvx.IoCProvider.Resolve<IInAppPurchaseService>().RestoreUnlockAsync(true);
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        internal async Task NavigateToAppContent()
        {
            try
            {
                await NavigationService.Navigate<MasterDetailViewModel>();
                await NavigationService.Navigate<MasterViewModel>();
                // Queued on the main thread and not awaited, so an exception thrown inside it is
                // not caught by this try.
                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.Navigate<CollectableRootViewModel>());
            }
            catch (Exception)
            {
                // all exceptions in tasks that are not awaited need to be caught or they will trigger UnobservedTaskExceptionException
            }
            finally
            {
                // Runs even if the navigations above threw, polling every 100 ms in the
                // background. If CollectableRootViewModel.IsLoaded never becomes true, this loop
                // never ends.
                Task.Run
                (
                    async () =>
                    {
                        while (!CollectableRootViewModel.IsLoaded)
                        {
                            await Task.Delay(100);
                        }

                        MainThread.BeginInvokeOnMainThread
                        (
                            async () =>
                            {
                                // Each screen is awaited, so privacy settings open before the
                                // terms of service.
                                if (!_settings.DataPrivacySettingsShown)
                                {
                                    await NavigationService.Navigate<DataPrivacySettingsViewModel>();
                                }

                                if (!_settings.TermsOfServiceAccepted)
                                {
                                    await NavigationService.Navigate<TermsOfServiceViewModel>();
                                }
                            }
                        );
                    }
                );
            }
        }

        private void OnWillNavigate(object sender, IMvxNavigateEventArgs e)
        {
            // A dirty view model that intercepts navigation cancels it and decides for itself
            // through ShouldNavigateNewPage.
            if (FormsApp.GetCurrentActiveViewModel() is IInterceptNavigationViewModel navigationIntercepter && navigationIntercepter.InterceptNewPageNavigation && navigationIntercepter.IsDirty)
            {
                e.Cancel = true;
                navigationIntercepter.ShouldNavigateNewPage(e);
                return;
            }

            // Null when the event has no view model instance. HashSet lookups allow null and
            // return false, so such navigation is not blocked.
            string viewModelName = e.ViewModel?.GetType().Name;

            bool allowed = !_defaultLockedViewModels.Contains(viewModelName);
            // A purchase of "viewModel:MapViewModel" unlocks a view model named MapViewModel.
            allowed = allowed || _settings.PurchasedUnlocks.Any(unlock => unlock == $"viewModel:{viewModelName}");

            if (!allowed)
            {
                e.Cancel = true;
                // Not awaited; the cancelled navigation is replaced by the purchase screen.
                NavigationService.Navigate<InAppPurchasingRootViewModel>();
            }
        }

        private void OnDidNavigate(object sender, IMvxNavigateEventArgs e)
        {
            // RemoveAds may turn true after startup, so the handler detaches itself on the first
            // navigation after that.
            if (_settings.RemoveAds)
            {
                NavigationService.DidNavigate -= OnDidNavigate;
                return;
            }

            Type vmType = e.ViewModel.GetType();
            if
            (
                vmType == typeof(MapViewModel)
                || vmType == typeof(MapDownloadViewModel)
                || vmType == typeof(CollectableRootViewModel)
                || vmType == typeof(EnemyRootViewModel)
                || vmType == typeof(GuideSelectionViewModel)
                || vmType == typeof(TipsAndTricksViewModel)
                || vmType == typeof(StatisticViewModel)
            )
            {
                // With no purchases, the counter reaching 3, 6, 9 shows an ad. With at least one
                // purchase, only 5, 10, 15 do. Only the listed view models advance the counter.
                ulong numberOfSiteChangesForADs = _settings.PurchasedUnlocks.Any() ? 5u : (ulong)3u;

                if (++_navigationCounter % numberOfSiteChangesForADs == 0)
                {
                    Mvx.IoCProvider.Resolve<ICoreService>().ShowInterstitialAd();
                }
            }
        }

        private void OnMapEntryPopupShown(MapEntryPopupShown mapEntry)
        {
            if (_settings.RemoveAds)
            {
                _messenger.Unsubscribe<MapEntryPopupShown>(_popupShownSubscriptionToken);
                return;
            }

            // Popups use a larger step than navigations: every 5th popup without purchases, every
            // 10th with any.
            ulong numberOfShownPopupsForAd = _settings.PurchasedUnlocks.Any() ? 10u : (ulong)5u;

            if (++_popupShownCounter % numberOfShownPopupsForAd == 0)
            {
                Mvx.IoCProvider.Resolve<ICoreService>().ShowInterstitialAd();
            }
        }

        private bool isParentOverworld(Map m)
        {
            // True for any map whose Type equals the repository's overworld key, whatever its mode
            // or availability.
            return m.Type == _mapDatabaseRepository.OverworldTypeKey;
        }

        private bool isUnlockedOverworld(Map m)
        {
            // Also requires the map to support the active mode and its file to be among the
            // available maps.
            return m.Type == _mapDatabaseRepository.OverworldTypeKey && m.Mode.Contains(_settings.ActiveMode) && _settings.MapSettings.AvailableMaps.Any(available => m.File == available);
        }
    }
}
