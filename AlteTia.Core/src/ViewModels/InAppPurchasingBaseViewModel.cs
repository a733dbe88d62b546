/*
 * Shared base for the purchase tab view models, which InAppPurchasingRootViewModel opens with
 * itself as the navigation parameter. Prepare wires the host's three events to abstract hooks. The
 * purchase and restore commands follow the same sequence: ask the subclass whether to start, show
 * the shared progress dialog, call the purchase service, have the host recompute purchase flags,
 * then hide the dialog and call the subclass's finish hook. Failures are published as ErrorMessage
 * through the messenger instead of being thrown, so they reach the host's alert handling.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Services;
using System;
using System.Threading.Tasks;

namespace AlteTia.Core.ViewModels
{
    public abstract class InAppPurchasingBaseViewModel : MvxViewModel<InAppPurchasingRootViewModel>
    {
        protected InAppPurchasingRootViewModel HostViewModel
        {
            get => _hostViewModel;
            private set
            {
                if (Equals(_hostViewModel, value))
                {
                    return;
                }
                _hostViewModel = value;
                RaisePropertyChanged(() => HostViewModel);
            }
        }

        protected IMvxMessenger Messenger { get; }
        protected IUserDialogs UserDialogs { get; }
        protected IInAppPurchaseService PurchaseService { get; }
        protected IProgressDialog ProgressDialog { get; }

        public MvxAsyncCommand<PurchasableProduct> PurchaseCommand { get; }
        public MvxAsyncCommand RestoreCommand { get; }

        private InAppPurchasingRootViewModel _hostViewModel;

        protected InAppPurchasingBaseViewModel(
            IMvxMessenger messenger,
            IUserDialogs userDialogs,
            IInAppPurchaseService purchaseService)
        {
            Messenger = messenger;
            UserDialogs = userDialogs;
            PurchaseService = purchaseService;
            // One dialog is created up front and reused by both commands. AutoShow is off, so it
            // stays hidden until a command shows it, and each command sets its own title first.
            ProgressDialog = userDialogs.Progress(new ProgressDialogConfig
            {
                Title = Resources.AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            PurchaseCommand = new MvxAsyncCommand<PurchasableProduct>(OnPurchaseCommandExecute);
            RestoreCommand = new MvxAsyncCommand(OnRestoreCommandExecute);
        }

        public override void Prepare(InAppPurchasingRootViewModel hostViewModel)
        {
            HostViewModel = hostViewModel;
            // Each host event is forwarded to a subclass hook. PurchaseStatesUpdated fires after
            // the host recomputes flags, InAppPurchaseResponseReceived fires for each response the
            // host receives while its view is visible, and ErrorMessageReceived fires for each
            // published ErrorMessage.
            HostViewModel.PurchaseStatesUpdated += (sender, args) =>
            {
                PurchaseStatesUpdated();
            };
            HostViewModel.InAppPurchaseResponseReceived += (sender, response) =>
            {
                HandleInAppPurchaseResponse(response);
            };
            HostViewModel.ErrorMessageReceived += (sender, args) =>
            {
                HandleErrorMessage();
            };
        }

        protected abstract void PurchaseStatesUpdated();
        protected abstract void HandleInAppPurchaseResponse(InAppPurchaseResponse response);
        protected abstract void HandleErrorMessage();

        private async Task OnPurchaseCommandExecute(PurchasableProduct purchase)
        {
            try
            {
                // C# does not allow out parameters on async methods, so implementations must set
                // abort and message before returning the Task. They are read only after it
                // completes.
                await OnPurchaseStarted(purchase, out var abort, out var message);
                if (abort)
                {
                    UserDialogs.Alert(
                        message,
                        Resources.AppResources.AlertDialog_Title_Error,
                        Resources.AppResources.AlertDialog_Action_OK);
                    // Returning here still runs the finally block, so OnPurchaseFinished is called
                    // even when the subclass aborted.
                    return;
                }

                ProgressDialog.Title = Resources.AppResources.ProgressDialog_PurchaseProduct;
                ProgressDialog.Show();
                await PurchaseService.PurchaseAsync(purchase.Identifier);
                // The host rereads the settings-based purchase flags and raises
                // PurchaseStatesUpdated, which comes back to the tabs through their
                // PurchaseStatesUpdated hook.
                HostViewModel.UpdatePurchaseState();
            }
            catch (Exception ex)
            {
                // The host's ErrorMessage subscription shows the alert and raises
                // ErrorMessageReceived, which reaches HandleErrorMessage.
                Messenger.Publish(new ErrorMessage(this, ex.Message, ex));
            }
            finally
            {
                // The dialog is shown only after the abort check passes, so it is hidden here only
                // if it is actually showing.
                if (ProgressDialog.IsShowing)
                {
                    ProgressDialog.Hide();
                }

                await OnPurchaseFinished(purchase);
            }
        }

        protected abstract Task OnPurchaseStarted(PurchasableProduct product, out bool abort, out string message);
        protected abstract Task OnPurchaseFinished(PurchasableProduct product);

        private async Task OnRestoreCommandExecute()
        {
            try
            {
                await OnRestoreStarted(out var abort, out var message);
                if (abort)
                {
                    UserDialogs.Alert(
                        message,
                        Resources.AppResources.AlertDialog_Title_Error,
                        Resources.AppResources.AlertDialog_Action_OK);
                    return;
                }

                // This is the same flow as the purchase command, with the restore title and
                // RestoreUnlockAsync in place of PurchaseAsync.
                ProgressDialog.Title = Resources.AppResources.ProgressDialog_RestoringPurchases;
                ProgressDialog.Show();
                await PurchaseService.RestoreUnlockAsync(false);
                HostViewModel.UpdatePurchaseState();
            }
            catch (Exception ex)
            {
                Messenger.Publish(new ErrorMessage(this, ex.Message, ex));
            }
            finally
            {
                if (ProgressDialog.IsShowing)
                {
                    ProgressDialog.Hide();
                }

                await OnRestoreFinished();
            }
        }

        protected abstract Task OnRestoreStarted(out bool abort, out string message);
        protected abstract Task OnRestoreFinished();
    }
}
