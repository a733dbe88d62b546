/*
 * Settings screen model. Display properties format the current settings, and the choose commands
 * pass text and action pairs to Choose; each action stores the choice, applies it and raises the
 * matching display property. Switches write through to the settings when set. The delete commands
 * confirm with a Yes/No dialog, change the stored data and then publish DataReset. Restoring
 * purchases listens for the store's responses only while the restore runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Core.Services;
using AlteTia.Resources;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Settings: choices open an action sheet, switches write the settings at once, deletions ask
    /// first and publish DataReset afterwards, the other cells open their screens.
    /// </summary>
    public class SettingsViewModel : MvxViewModel
    {
        private readonly IAppSettings _settings;
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IThemeService _themeService;
        private readonly IModeDatabaseRepository _modeDatabaseRepository;
        private readonly ICoreService _coreService;
        private readonly ISQLiteService _sqliteService;
        private readonly ICloudSyncService _cloudSyncService;
        private readonly IInAppPurchaseService _purchaseService;

        /// <summary>
        /// Falls back to the current UI culture's two-letter code when no language is stored;
        /// NativeName gives the name in that language, e.g. Deutsch for de.
        /// </summary>
        public string SelectedLanguageName => new CultureInfo(_settings.SelectedLanguage ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).NativeName;
        public string SelectedAppThemeName => GetThemeName(_settings.SelectedAppTheme);
        /// <summary>
        /// Null when the stored key matches no mode.
        /// </summary>
        public string ActiveModeName => _modeDatabaseRepository.GetByKey(_settings.ActiveMode)?.Name;
        /// <summary>
        /// P0 shows a whole percentage, e.g. 1.25 as 125 %, with spacing and sign placement
        /// depending on the culture.
        /// </summary>
        public string FlowColumnWidthText => _settings.FlowColumnWidth.ToString("P0");

        public bool KeepScreenActive
        {
            get => _settings.KeepScreenActive;
            set
            {
                _settings.KeepScreenActive = value;
                // Also applied to the device at once, not only stored.
                _coreService.DisableSleepmode(value);
            }
        }

        public bool ShowChecklistSummary { get => _settings.ShowChecklistSummary; set => _settings.ShowChecklistSummary = value; }
        /// <summary>
        /// Only stored; DeleteProgressData reads it to decide whether the cloud copy is deleted
        /// too.
        /// </summary>
        public bool UseCloudSync { get => _settings.UseCloudSync; set => _settings.UseCloudSync = value; }

        public MvxCommand ChooseLanguageCommand { get; }
        public MvxCommand ChooseThemeCommand { get; }
        public MvxCommand ChooseActiveModeCommand { get; }
        public MvxCommand ChooseFlowColumnWidthCommand { get; }
        public MvxAsyncCommand ShowModeSaveSyncCommand { get; }
        public MvxAsyncCommand ShowCrossPlatformSyncCommand { get; }
        public MvxAsyncCommand ShowInAppPurchasesCommand { get; }
        public MvxAsyncCommand RestorePurchasesCommand { get; }
        public MvxAsyncCommand DeleteMapDataCommand { get; }
        public MvxAsyncCommand DeleteUserMarkersCommand { get; }
        public MvxCommand DeleteProgressDataCommand { get; }
        public MvxAsyncCommand ShowDataPrivacySettingsCommand { get; }
        public MvxAsyncCommand ShowContactCommand { get; }
        public MvxAsyncCommand ShowUsedSoftwareCommand { get; }
        public MvxAsyncCommand ShowTermsOfServiceCommand { get; }
        public MvxAsyncCommand ShowPrivacyPolicyCommand { get; }
        public MvxAsyncCommand ShowImprintCommand { get; }

        public SettingsViewModel(IAppSettings settings, IMvxMessenger messenger, IMvxNavigationService navigationService, IUserDialogs userDialogs,
            ILocalizeService localizeService, IThemeService themeService, IModeDatabaseRepository modeDatabaseRepository, ICoreService coreService,
            ISQLiteService sqliteService, ICloudSyncService cloudSyncService, IInAppPurchaseService purchaseService)
        {
            _settings = settings;
            _messenger = messenger;
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            _themeService = themeService;
            _modeDatabaseRepository = modeDatabaseRepository;
            _coreService = coreService;
            _sqliteService = sqliteService;
            _cloudSyncService = cloudSyncService;
            _purchaseService = purchaseService;

            // Each option's action captures its own language code, so tapping it sets exactly that
            // language.
            ChooseLanguageCommand = new MvxCommand(() => Choose(AppResources.ViewCell_ChooseLanguage,
                Metadata.SupportedLanguages.Select(l => (new CultureInfo(l).NativeName, (Action)(() => SetLanguage(l))))));
            // Only the themes in AlternativeAppThemesFree are offered.
            ChooseThemeCommand = new MvxCommand(() => Choose(AppResources.ViewCell_ChooseTheme,
                Metadata.AlternativeAppThemesFree.Select(t => (GetThemeName(t), (Action)(() => SetTheme(t))))));
            // All modes are listed, including locked ones; SetActiveMode sends a locked one to the
            // store instead.
            ChooseActiveModeCommand = new MvxCommand(() => Choose(AppResources.ViewCell_ActiveMode,
                _modeDatabaseRepository.GetAll().Select(m => (m.Name, (Action)(() => SetActiveMode(m.Key))))));
            // Four fixed widths, shown as 75 %, 100 %, 125 % and 150 %.
            ChooseFlowColumnWidthCommand = new MvxCommand(() => Choose(AppResources.ViewCell_FlowColumnWidth,
                new[] { 0.75f, 1f, 1.25f, 1.5f }.Select(w => (w.ToString("P0"), (Action)(() => SetFlowColumnWidth(w))))));
            ShowModeSaveSyncCommand = new MvxAsyncCommand(() => _navigationService.Navigate<ModeSaveSyncViewModel>());
            ShowCrossPlatformSyncCommand = new MvxAsyncCommand(() => _navigationService.Navigate<CrossPlatformSyncViewModel>());
            ShowInAppPurchasesCommand = new MvxAsyncCommand(() => _navigationService.Navigate<InAppPurchasingRootViewModel>());
            RestorePurchasesCommand = new MvxAsyncCommand(OnRestorePurchasesCommandExecute);
            DeleteMapDataCommand = new MvxAsyncCommand(OnDeleteMapDataCommandExecute);
            DeleteUserMarkersCommand = new MvxAsyncCommand(OnDeleteUserMarkersCommandExecute);
            // The first option empties every key in CloudSyncKeys.AllProgressKeys; the second
            // empties only the Progress key.
            DeleteProgressDataCommand = new MvxCommand(() => Choose(AppResources.ViewCell_DeleteProgressData, new[]
            {
                (AppResources.ActionSheet_DeleteAll, (Action)(() => DeleteProgressData(CloudSyncKeys.AllProgressKeys))),
                (AppResources.ActionSheet_DeleteProgress, (Action)(() => DeleteProgressData(new[] { CloudSyncKeys.Progress }))),
            }));
            ShowDataPrivacySettingsCommand = new MvxAsyncCommand(() => _navigationService.Navigate<DataPrivacySettingsViewModel>());
            ShowContactCommand = new MvxAsyncCommand(() => _navigationService.Navigate<HelpViewModel>());
            ShowUsedSoftwareCommand = new MvxAsyncCommand(() => _navigationService.Navigate<UsedSoftwareViewModel>());
            ShowTermsOfServiceCommand = new MvxAsyncCommand(() => ShowLegalContent(AppResources.ViewCell_TermsOfService, "TermsOfService"));
            ShowPrivacyPolicyCommand = new MvxAsyncCommand(() => ShowLegalContent(AppResources.ViewCell_PrivacyPolicy, "PrivacyPolicy"));
            ShowImprintCommand = new MvxAsyncCommand(() => ShowLegalContent(AppResources.ViewCell_Imprint, "Imprint"));
        }

        /// <summary>
        /// The name comes from the resource Theme_{theme}_Name; when it is missing the enum name is
        /// shown, e.g. a theme X without Theme_X_Name shows X.
        /// </summary>
        private static string GetThemeName(Theme theme) => AppResources.ResourceManager.GetString($"Theme_{theme}_Name") ?? theme.ToString();

        /// <summary>
        /// The array carries the page title and the name of the legal text, in the same form the
        /// subscription tab uses.
        /// </summary>
        private Task ShowLegalContent(string title, string file) => _navigationService.Navigate<LegalContentViewModel, string[]>(new[] { title, file });

        /// <summary>
        /// Options appear in the given order with Cancel last; the sheet is shown without waiting,
        /// and an option's action runs only when it is tapped.
        /// </summary>
        private void Choose(string title, IEnumerable<(string Text, Action Action)> options)
        {
            var config = new ActionSheetConfig { Title = title };
            foreach (var (text, action) in options)
                config.Options.Add(new ActionSheetOption(text, action));
            // Cancel has no action, so it only closes the sheet.
            config.Options.Add(new ActionSheetOption(AppResources.AlertDialog_Action_Cancel));
            _userDialogs.ActionSheet(config);
        }

        private void SetLanguage(string language)
        {
            _settings.SelectedLanguage = language;
            // The locale is set now, and the following alert asks for a restart.
            _localizeService.SetLocale(new CultureInfo(language));
            RaisePropertyChanged(() => SelectedLanguageName);
            _userDialogs.Alert(AppResources.AlertDialog_Message_RequireReboot, AppResources.AlertDialog_Title_RestartRequired, AppResources.AlertDialog_Action_OK);
        }

        private void SetTheme(Theme theme)
        {
            _settings.SelectedAppTheme = theme;
            _themeService.ApplyTheme(theme);
            RaisePropertyChanged(() => SelectedAppThemeName);
        }

        /// <summary>
        /// A mode that is locked by default and not unlocked opens the store instead.
        /// </summary>
        private void SetActiveMode(string mode)
        {
            // The unlock for mode key x is stored as mode:x.
            if (Metadata.GetDefaultLockedModes().Contains(mode) && !_settings.PurchasedUnlocks.Contains("mode:" + mode))
            {
                // Not awaited; the active mode stays unchanged.
                _navigationService.Navigate<InAppPurchasingRootViewModel>();
                return;
            }

            _settings.ActiveMode = mode;
            RaisePropertyChanged(() => ActiveModeName);
        }

        private void SetFlowColumnWidth(float width)
        {
            _settings.FlowColumnWidth = width;
            RaisePropertyChanged(() => FlowColumnWidthText);
        }

        /// <summary>
        /// The store's answers are shown while the restore runs.
        /// </summary>
        private async Task OnRestorePurchasesCommandExecute()
        {
            // Strong reference so the handler isn't collected while the restore is awaited; each
            // response shows an alert whose title depends on its success.
            var token = _messenger.SubscribeOnMainThread<InAppPurchaseResponse>(response => _userDialogs.Alert(response.Message,
                response.Success ? AppResources.AlertDialog_Title_State : AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK), MvxReference.Strong);
            try
            {
                await _purchaseService.RestoreUnlockAsync();
            }
            catch (Exception e)
            {
                // A failing restore is shown as an error alert instead of leaving the command as
                // an exception.
                _userDialogs.Alert(e.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
            }
            finally
            {
                // Runs on success and on failure, so responses after the restore no longer show
                // alerts from here.
                _messenger.Unsubscribe<InAppPurchaseResponse>(token);
            }
        }

        /// <summary>
        /// Completes with true only when the user answers Yes.
        /// </summary>
        private Task<bool> Confirm(string message) => _userDialogs.ConfirmAsync(new ConfirmConfig
        {
            Title = AppResources.AlertDialog_Title_SecurityQuestion,
            Message = message,
            OkText = AppResources.AlertDialog_Action_Yes,
            CancelText = AppResources.AlertDialog_Action_No
        });

        /// <summary>
        /// Deletes every downloaded map file and forgets the available maps.
        /// </summary>
        private async Task OnDeleteMapDataCommandExecute()
        {
            if (!await Confirm(AppResources.AlertDialog_Message_DeleteMapData))
                return;

            _sqliteService.DeleteDatabase(Database.MapDirectory);
            var mapSettings = _settings.MapSettings;
            mapSettings.AvailableMaps.Clear();
            // The emptied settings object is assigned back through the setter so the change is
            // stored.
            _settings.MapSettings = mapSettings;
            // Published only after the files and settings are updated, so listeners reload the
            // emptied state.
            _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.DataReset));
        }

        private async Task OnDeleteUserMarkersCommandExecute()
        {
            if (!await Confirm(AppResources.ViewCell_DeleteUserMarkers))
                return;

            // An empty JSON array clears all user markers.
            _settings.UserMarkers = "[]";
            _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.DataReset));
        }

        /// <summary>
        /// Empties the given progress keys on this device, and in the cloud when it is synced.
        /// </summary>
        private async void DeleteProgressData(string[] keys)
        {
            // Cloud data is deleted only when sync is both enabled and supported; the same flag
            // picks the confirmation text.
            var withCloud = _settings.UseCloudSync && _cloudSyncService.SupportCloudSync;
            if (!await Confirm(withCloud ? AppResources.AlertDialog_Message_DeleteProgressDataWithCloud : AppResources.AlertDialog_Message_DeleteProgressDataWithoutCloud))
                return;

            foreach (var key in keys)
            {
                // An empty JSON object replaces the key's stored value.
                _settings.SetValueForCloudSyncKey(key, "{}");
                if (withCloud)
                    _cloudSyncService.Delete(key);
            }
            // One DataReset after all keys are emptied, not one per key.
            _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.DataReset));
        }
    }
}
