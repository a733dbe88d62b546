/*
 * Backs the information screen: it exposes the app version with a beta suffix, whether purchases
 * are available, and any special migrations. It also builds commands for navigating to purchasing,
 * sharing and settings, opening the translation project and developer site, running a migration,
 * and clearing all stored purchases. The commands capture the navigation service from the
 * constructor instead of keeping it in a field, and the core and version services are queried each
 * time a bound property is read.
 */
using System.Drawing;
using System.Linq;

using Microsoft.AppCenter.Analytics;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;

using Xamarin.Essentials;
using Xamarin.Forms;

using Color = Xamarin.Forms.Color;

namespace AlteTia.Core.ViewModels
{
    public class InformationViewModel : MvxViewModel
    {
        private const string TranslationProjectUrl = "";

        private readonly ICoreService _coreService;
        private readonly IVersionService _versionService;

        /// <summary>
        /// The beta flag only adds a suffix, so "1.2.3" becomes "1.2.3 BETA" on a beta build.
        /// </summary>
        public string Version => IsBeta ? _versionService.GetAppVersion() + " BETA" : _versionService.GetAppVersion();

        public bool CanUseInAppPurchases => _versionService.CanUseInAppPurchases();

        public bool IsBeta => _coreService.IsBetaBuild();

        public MvxCommand ShowInAppPurchasesCommand { get; }

        public MvxAsyncCommand ShareAppCommand { get; }

        public SpecialMigration[] SpecialMigrations { get; }

        public bool HasSpecialMigrations => SpecialMigrations != null && SpecialMigrations.Any();

        public bool HasTranslationProject => !string.IsNullOrEmpty(TranslationProjectUrl);

        public MvxAsyncCommand ShowTranslationProjectCommand { get; }

        public MvxCommand ShowMoreFromDeveloperCommand { get; }

        public MvxCommand RemoveInAppPurchasesCommand { get; }

        public MvxCommand<SpecialMigration> SpecialMigrationCommand { get; }

        public MvxCommand SettingsCommand { get; }

        public InformationViewModel(ICoreService coreService, IVersionService versionService, IMigrationService migrationService,
            IMvxNavigationService navigationService)
        {
            _coreService = coreService;
            _versionService = versionService;

            // Read once at construction; HasSpecialMigrations reflects this snapshot only.
            SpecialMigrations = migrationService.GetSpecialMigrations();

            ShowInAppPurchasesCommand = new MvxCommand(async () =>
                await navigationService.Navigate<InAppPurchasingRootViewModel>());

            ShareAppCommand = new MvxAsyncCommand(async () => await navigationService.Navigate<ShareAppViewModel>());

            ShowTranslationProjectCommand = new MvxAsyncCommand(async () =>
            {
                string url = TranslationProjectUrl;

                await Browser.OpenAsync(url, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = (System.Drawing.Color) (Color) Application.Current.Resources["PrimaryDarkColor"],
                    PreferredControlColor = (System.Drawing.Color) (Color) Application.Current.Resources["DefaultTextColor"]
                });
            });

            ShowMoreFromDeveloperCommand = new MvxCommand(coreService.LaunchDeveloperSiteUrl);

            RemoveInAppPurchasesCommand = new MvxCommand(() =>
            {
                // Debug and test function
                IAppSettings settings = Mvx.IoCProvider.Resolve<IAppSettings>();

                var purchasedUnlocks = settings.PurchasedUnlocks;
                // The cleared collection is assigned back through the setter so the settings store
                // receives the change.
                purchasedUnlocks.Clear();
                settings.PurchasedUnlocks = purchasedUnlocks;
                settings.RemoveAds = false;

                var eventHandler = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                // Both events are published so listeners refresh unlock-dependent features and ad
                // display after the reset.
                eventHandler.Publish(new AppEvent(this, AppEvent.OccuredEvent.UnlocksChanged));
                eventHandler.Publish(new AppEvent(this, AppEvent.OccuredEvent.RemoveAds));
            });

            // Runs the migration's own Method delegate; the command parameter must be a
            // SpecialMigration.
            SpecialMigrationCommand = new MvxCommand<SpecialMigration>(x => x.Method());

            // The Task returned by Navigate is not awaited, so navigation starts and the command
            // returns at once.
            SettingsCommand = new MvxCommand(() => navigationService.Navigate<SettingsViewModel>());

            Analytics.TrackEvent("Show ViewModel", new System.Collections.Generic.Dictionary<string, string>()
            {
                {"viewModel", GetType().Name}
            });
        }
    }
}
