/*
 * Backs the data privacy screen: saving marks the screen as shown, starts App Center, applies the
 * user's analytics and crash-tracking choices from the shared settings, then closes the view
 * model.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Settings;
using System.Threading.Tasks;

namespace AlteTia.Core.ViewModels
{
    public class DataPrivacySettingsViewModel : MvxViewModel
    {
        readonly IMvxNavigationService _navigationService;

        readonly ICoreService _coreService;

        /// <summary>
        /// Exposed so the view binds straight to the stored privacy flags; the save command only
        /// reads them.
        /// </summary>
        public IAppSettings Settings { get; }

        public MvxAsyncCommand SaveSettingsCommand { get; }

        public DataPrivacySettingsViewModel(IAppSettings settings, IMvxNavigationService navigationService,
                                            ICoreService coreService) : base()
        {
            _navigationService = navigationService;
            _coreService = coreService;

            Settings = settings;
            SaveSettingsCommand = new MvxAsyncCommand(OnSaveSettingsCommandExecute);
        }

        async Task OnSaveSettingsCommandExecute()
        {
            Settings.DataPrivacySettingsShown = true;

            // App Center is started before the Analytics and Crashes switches are applied.
            _coreService.StartAppCenter();
            await Analytics.SetEnabledAsync(Settings.AllowAnalyticsTracking);
            await Crashes.SetEnabledAsync(Settings.AllowCrashesTracking);

            await _navigationService.Close(this);
        }
    }
}
