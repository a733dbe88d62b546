/*
 * Runs the data migration screen: each of its two commands asks the user to confirm, then migrates
 * or skips, publishes a MigrationCompleted AppEvent, closes this view model and continues into the
 * app content through AppStart. Only the migrate path shows a progress dialog and restores
 * purchased unlocks. A shared running flag keeps the two commands from overlapping. Each
 * try/finally keeps the screen awake during the work and afterwards restores the KeepScreenActive
 * setting. While the view is visible, ErrorMessage messages are shown as alert dialogs.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using AlteTia.Core.Services;
using System.Threading.Tasks;
using static AlteTia.Core.Model.Messages.AppEvent;

namespace AlteTia.Core.ViewModels
{
    public class MigrationViewModel : MvxViewModel
    {
        private readonly IMvxAppStart _appStart;
        private readonly IMvxMessenger _messenger;
        private readonly IAppSettings _settings;
        private readonly ICoreService _coreService;
        private readonly IMigrationService _migrationService;
        private readonly IInAppPurchaseService _inAppPurchaseService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Resolved from the IoC container on every access rather than injected.
        /// </summary>
        private IUserDialogs _userDialogs => Mvx.IoCProvider.Resolve<IUserDialogs>();
        /// <summary>
        /// Created on the first migrate command and then reused; AutoShow false keeps it hidden
        /// until the user confirms.
        /// </summary>
        private IProgressDialog _progressDialog;
        /// <summary>
        /// Set before the confirm dialog is awaited, so a second tap on either command while the
        /// dialog is open returns at once; each finally resets it.
        /// </summary>
        private bool _migrationIsRunning;
        private MvxSubscriptionToken _errorMessageSubscriptionToken;

        public MvxAsyncCommand BeginMigrationCommand { get; }
        public MvxAsyncCommand SkipMigrationCommand { get; }

        public MigrationViewModel(
            IMvxAppStart appStart,
            IMvxMessenger messenger,
            IAppSettings settings,
            ICoreService coreService,
            IMigrationService migrationService,
            IInAppPurchaseService inAppPurchaseService,
            IMvxNavigationService navigationService)
        {
            _appStart = appStart;
            _messenger = messenger;
            _settings = settings;
            _coreService = coreService;
            _migrationService = migrationService;
            _inAppPurchaseService = inAppPurchaseService;
            _navigationService = navigationService;

            BeginMigrationCommand = new MvxAsyncCommand(OnBeginMigrationCommandExecute);
            SkipMigrationCommand = new MvxAsyncCommand(OnSkipMigrationCommandExecute);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Subscribed on every appearance and released in ViewDisappeared, so errors raise
            // alerts only while this screen is shown. The alert task is discarded so the handler
            // does not wait for the user.
            _errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread<ErrorMessage>(error =>
            {
                _ = _userDialogs.AlertAsync(error.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
            }, MvxReference.Strong);
        }

        public override void ViewDisappeared()
        {
            // Removes the subscription made in ViewAppeared, using the stored token.
            _messenger.Unsubscribe<ErrorMessage>(_errorMessageSubscriptionToken);

            base.ViewDisappeared();
        }

        private async Task OnBeginMigrationCommandExecute()
        {
            if (_progressDialog == null)
            {
                _progressDialog = _userDialogs.Progress(new ProgressDialogConfig
                {
                    Title = AppResources.ProgressDialog_Loading,
                    IsDeterministic = false,
                    AutoShow = false
                });
            }

            if (_migrationIsRunning)
            {
                return;
            }
            
            try
            {
                // Keeps the device awake for the whole migration; the finally restores the user's
                // setting after success, cancel or exception.
                _coreService.DisableSleepmode(true);
                _migrationIsRunning = true;

                var result = await _userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Title = AppResources.AlertDialog_Title_SecurityQuestion,
                    Message = AppResources.MigrationViewModel_BeginMigration_SecurityQuestion,
                    OkText = AppResources.AlertDialog_Action_Start,
                    CancelText = AppResources.AlertDialog_Action_Cancel
                });

                if (!result)
                {
                    // Cancelling still runs the finally, which clears the flag and restores sleep
                    // mode.
                    return;                    
                }
                
                _progressDialog.Show();
                _progressDialog.Title = AppResources.ProgressDialog_MigrateData;
                
                await _migrationService.Migrate();
                
                // Published after Migrate finishes and before purchases are restored.
                _messenger.Publish(new AppEvent(this, OccuredEvent.MigrationCompleted));
                
                _progressDialog.Title = AppResources.ProgressDialog_RestoringPurchases;
                await _inAppPurchaseService.RestoreUnlockAsync(true);

                // This screen is closed before AppStart moves on to the app content.
                await _navigationService.Close(this);
                                
                // The cast expects the injected app start to be the AppStart class, whose
                // NavigateToAppContent continues into the app.
                await (_appStart as AppStart).NavigateToAppContent();
            }
            finally
            {
                // The dialog may never have been shown if the user cancelled, so it is hidden only
                // when it is showing.
                if (_progressDialog.IsShowing)
                {
                    _progressDialog.Hide();
                }

                _migrationIsRunning = false;
                _coreService.DisableSleepmode(_settings.KeepScreenActive);
            }
        }

        private async Task OnSkipMigrationCommandExecute()
        {
            if (_migrationIsRunning)
            {
                return;
            }

            try
            {
                _coreService.DisableSleepmode(true);
                _migrationIsRunning = true;

                var result = await _userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Title = AppResources.AlertDialog_Title_SecurityQuestion,
                    Message = AppResources
                        .MigrationViewModel_ConfirmDialog_SkipMigrationWarning,
                    OkText = AppResources.AlertDialog_Action_Yes,
                    CancelText = AppResources.AlertDialog_Action_No
                });

                if (!result)
                {
                    return;
                }

                // Skipping shows no progress dialog and restores no purchases, unlike the migrate
                // command.
                await _migrationService.SkipMigrate();

                _messenger.Publish(new AppEvent(this, OccuredEvent.MigrationCompleted));

                await _navigationService.Close(this);

                await (_appStart as AppStart).NavigateToAppContent();
            }
            finally
            {
                _migrationIsRunning = false;
                _coreService.DisableSleepmode(_settings.KeepScreenActive);
            }
        }
    }
}
