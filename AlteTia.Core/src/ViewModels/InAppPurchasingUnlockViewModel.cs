/*
 * Base tab over the host's product lists: Products picks a list from the host, and a
 * purchase-state update only raises its change. Every purchase and restore hook is a no-op that
 * lets the action proceed, so derived tabs override just the hooks they need.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Services;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Store tab of the unlock products. Purchases and restores need no preparation; responses
    /// and errors are shown by the root. The other tabs derive from it.
    /// </summary>
    public class InAppPurchasingUnlockViewModel : InAppPurchasingBaseViewModel
    {
        /// <summary>
        /// Virtual so each tab picks its own host list; null until the host is set.
        /// </summary>
        public virtual PurchasableProduct[] Products => HostViewModel?.UnlockProducts;

        public InAppPurchasingUnlockViewModel(IMvxMessenger messenger, IUserDialogs userDialogs, IInAppPurchaseService purchaseService)
            : base(messenger, userDialogs, purchaseService)
        {
        }

        protected override void PurchaseStatesUpdated() => RaisePropertyChanged(() => Products);

        protected override void HandleInAppPurchaseResponse(InAppPurchaseResponse response)
        {
        }

        protected override void HandleErrorMessage()
        {
        }

        protected override Task OnPurchaseStarted(PurchasableProduct product, out bool abort, out string message)
        {
            // No abort and no message lets the purchase go ahead.
            abort = false;
            message = null;
            return Task.CompletedTask;
        }

        protected override Task OnPurchaseFinished(PurchasableProduct product) => Task.CompletedTask;

        protected override Task OnRestoreStarted(out bool abort, out string message)
        {
            abort = false;
            message = null;
            return Task.CompletedTask;
        }

        protected override Task OnRestoreFinished() => Task.CompletedTask;
    }
}
