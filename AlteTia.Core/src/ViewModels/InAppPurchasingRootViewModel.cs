/*
 * Hosts the in-app purchase screen. It loads the available products, marks each as purchased from
 * the app settings, splits them into subscription, unlock and tip groups, and opens one child view
 * model per non-empty group, passing itself as the parameter. While its view is visible it
 * subscribes to InAppPurchaseResponse and ErrorMessage messages, shows alerts for them and relays
 * them to the children through events. Children call UpdatePurchaseState after a purchase or
 * restore, and the PurchaseStatesUpdated event that follows is how they learn the new flags.
 */
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.ViewModels
{
    public class InAppPurchasingRootViewModel : MvxViewModel
    {
        public PurchasableProduct[] SubscriptionProducts
        {
            get => _subscriptionProducts;
            set
            {
                if (Equals(SubscriptionProducts, value))
                {
                    return;
                }
                _subscriptionProducts = value;
                RaisePropertyChanged(() => SubscriptionProducts);
            }
        }
        public PurchasableProduct[] UnlockProducts
        {
            get => _unlockProducts;
            set
            {
                if (Equals(UnlockProducts, value))
                {
                    return;
                }
                _unlockProducts = value;
                RaisePropertyChanged(() => UnlockProducts);
            }
        }
        public PurchasableProduct[] TipProducts
        {
            get => _tipProducts;
            set
            {
                if (Equals(TipProducts, value))
                {
                    return;
                }
                _tipProducts = value;
                RaisePropertyChanged(() => TipProducts);
            }
        }

        private readonly IMvxMessenger _messenger;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _settings;
        private readonly IInAppPurchaseService _purchaseService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IProgressDialog _progressDialog;
        /// <summary>
        /// Holds the last response message shown as an alert and the time it was shown; it is used
        /// to suppress repeats within five seconds.
        /// </summary>
        private (string message, DateTime timestamp)? _lastMessageAndTime;

        /// <summary>
        /// _isVisible gates LoadTabs so children are opened only while the view is on screen.
        /// _childsLoaded is set once and never cleared, so child navigation happens at most once.
        /// </summary>
        private bool _isVisible;
        private bool _childsLoaded;

        private MvxSubscriptionToken _inAppPurchaseResponseSubscriptionToken;
        private MvxSubscriptionToken _errorMessageSubscriptionToken;
        private PurchasableProduct[] _subscriptionProducts;
        private PurchasableProduct[] _unlockProducts;
        private PurchasableProduct[] _tipProducts;

        public event EventHandler PurchaseStatesUpdated;
        public event InAppPurchaseResponseEventHandler InAppPurchaseResponseReceived;
        public event EventHandler ErrorMessageReceived;

        public InAppPurchasingRootViewModel(
            IMvxMessenger messenger,
            IUserDialogs userDialogs,
            IAppSettings settings,
            IInAppPurchaseService purchaseService,
            IMvxNavigationService navigationService)
        {
            _messenger = messenger;
            _userDialogs = userDialogs;
            _settings = settings;
            _purchaseService = purchaseService;
            _navigationService = navigationService;
            _progressDialog = userDialogs.Progress(new ProgressDialogConfig
            {
                Title = Resources.AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false,
                CancelText = Resources.AppResources.ProgressDialog_CancelText_Hide,
                OnCancel = () =>
                {
                    if (_progressDialog.IsShowing)
                    {
                        _progressDialog.Hide();
                    }
                }
            });
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            try
            {
                _progressDialog.Show();

                // This is set before LoadTabs below, which does nothing while _isVisible is false.
                _isVisible = true;

                var rawProducts = (await _purchaseService.GetAllAvailableProductsAsync()).ToArray();
                foreach (var rawProduct in rawProducts)
                {
                    // Purchased is derived from the settings, not from the store listing; see
                    // IsPurchased.
                    rawProduct.Purchased = IsPurchased(rawProduct.Identifier);
                }
                // Subscriptions take precedence, so a product flagged as both subscription and tip
                // lands only in SubscriptionProducts. Each group is ordered by position in
                // Metadata.InAppPurchaseAllProductIdentifiers. OrderBy is stable, so products with
                // the same index keep the service's order.
                SubscriptionProducts = rawProducts
                    .Where(p => p.IsSubscription)
                    .OrderBy(p => GetProductIndex(p.Identifier))
                    .ToArray();
                UnlockProducts = rawProducts
                    .Where(p => !p.IsTip && !p.IsSubscription)
                    .OrderBy(p => GetProductIndex(p.Identifier))
                    .ToArray();
                TipProducts = rawProducts
                    .Where(p => p.IsTip && !p.IsSubscription)
                    .OrderBy(p => GetProductIndex(p.Identifier))
                    .ToArray();

                await LoadTabs();
            }
            catch (Exception ex)
            {
                _messenger.Publish(new ErrorMessage(this, ex.Message, ex));
            }
            finally
            {
                if (_progressDialog.IsShowing)
                {
                    _progressDialog.Hide();
                }
                // This is raised even after a failure, so children already opened by LoadTabs
                // refresh their state.
                PurchaseStatesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (_inAppPurchaseResponseSubscriptionToken == null)
            {
                // A subscription is made only when no token is held, so repeated ViewAppeared
                // calls do not add handlers. The strong reference keeps the handler alive until
                // ViewDisappeared unsubscribes it.
                _inAppPurchaseResponseSubscriptionToken = _messenger.SubscribeOnMainThread((InAppPurchaseResponse response) =>
                {
                    InAppPurchaseResponseReceived?.Invoke(this, response);
                    // The children always get the response, but the alert is skipped when the same
                    // message was shown at most five seconds earlier. Example: "X" is shown at
                    // t=0; "X" again at t=3 is suppressed and the timestamp stays at 0; "X" at t=6
                    // is shown.
                    if (!_lastMessageAndTime.HasValue || _lastMessageAndTime?.message != response.Message || (DateTime.Now - _lastMessageAndTime?.timestamp)?.TotalSeconds > 5)
                    {
                        _userDialogs.AlertAsync(
                        response.Message,
                        response.Success ? Resources.AppResources.AlertDialog_Title_State : Resources.AppResources.AlertDialog_Title_Error,
                        Resources.AppResources.AlertDialog_Action_OK);
                        _lastMessageAndTime = (response.Message, DateTime.Now);
                    }
                }, MvxReference.Strong);
            }
            if (_errorMessageSubscriptionToken == null)
            {
                _errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread((ErrorMessage error) =>
                {
                    ErrorMessageReceived?.Invoke(this, EventArgs.Empty);
                    _userDialogs.AlertAsync(
                        error.Message,
                        Resources.AppResources.AlertDialog_Title_Error,
                        Resources.AppResources.AlertDialog_Action_OK);
                }, MvxReference.Strong);
            }

            _isVisible = true;
            // LoadTabs is not awaited here, and it returns at once if the children were already
            // opened.
            LoadTabs();
        }

        public override void ViewDisappearing()
        {
            // Clearing this before the view goes stops later LoadTabs calls from opening children
            // while the view is hidden.
            _isVisible = false;
            base.ViewDisappearing();
        }

        public override void ViewDisappeared()
        {
            if (_inAppPurchaseResponseSubscriptionToken != null)
            {
                _messenger.Unsubscribe<InAppPurchaseResponse>(_inAppPurchaseResponseSubscriptionToken);
            }
            if (_errorMessageSubscriptionToken != null)
            {
                _messenger.Unsubscribe<ErrorMessage>(_errorMessageSubscriptionToken);
            }
            // The tokens are cleared so the next ViewAppeared subscribes again.
            _inAppPurchaseResponseSubscriptionToken = null;
            _errorMessageSubscriptionToken = null;
            base.ViewDisappeared();
        }

        /// <summary>
        /// Only subscription and unlock flags are recomputed; tip products keep the flags set in
        /// Initialize.
        /// </summary>
        internal void UpdatePurchaseState()
        {
            foreach (var rawProduct in SubscriptionProducts)
            {
                rawProduct.Purchased = IsPurchased(rawProduct.Identifier);
            }
            foreach (var rawProduct in UnlockProducts)
            {
                rawProduct.Purchased = IsPurchased(rawProduct.Identifier);
            }
            PurchaseStatesUpdated?.Invoke(this, EventArgs.Empty);
        }

        private async Task LoadTabs()
        {
            if (_isVisible && !_childsLoaded && (SubscriptionProducts.Any() || UnlockProducts.Any() || TipProducts.Any()))
            {
                // This is set before the first await, so a second call arriving during the delays
                // returns at once instead of navigating twice.
                _childsLoaded = true;

                if (SubscriptionProducts.Any())
                {
                    // Each child opens after a 100 ms pause, in the order subscription, unlock,
                    // tip. The root is passed as the parameter that reaches
                    // InAppPurchasingBaseViewModel.Prepare.
                    await Task.Delay(100);
                    await _navigationService.Navigate<InAppPurchasingSubscriptionViewModel, InAppPurchasingRootViewModel>(this);
                }

                if (UnlockProducts.Any())
                {
                    await Task.Delay(100);
                    await _navigationService.Navigate<InAppPurchasingUnlockViewModel, InAppPurchasingRootViewModel>(this);
                }

                if (TipProducts.Any())
                {
                    await Task.Delay(100); await _navigationService.Navigate<InAppPurchasingTipViewModel, InAppPurchasingRootViewModel>(this);
                }
            }
        }

        /// <summary>
        /// Returns the position of identifier in Metadata.InAppPurchaseAllProductIdentifiers, or
        /// the list length when it is absent, so unknown products sort last. Example: with the list
        /// [a, b, c], "b" gives 1 and "z" gives 3.
        /// </summary>
        private int GetProductIndex(string identifier)
        {
            var productIdentifiers = Metadata.InAppPurchaseAllProductIdentifiers;
            var index = 0;
            foreach (var productIdentifier in productIdentifiers)
            {
                if (identifier == productIdentifier)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// A product counts as purchased only if it has an entry in
        /// Metadata.InAppPurchaseUnlockMapping and every unlock mapped to it is present in the
        /// settings. An empty mapping list therefore gives true.
        /// </summary>
        private bool IsPurchased(string product)
        {
            if (!Metadata.InAppPurchaseUnlockMapping.ContainsKey(product))
            {
                return false;
            }
            // Members of the subscription group keyed here also need IsAboUnlock to be set,
            // whatever their mapped unlocks.
            if (Metadata.SubscriptionGrouping["com.zalvavex.altetia.subglobalunlockall"].Contains(product) && !_settings.IsAboUnlock)
            {
                return false;
            }
            foreach (var unlock in Metadata.InAppPurchaseUnlockMapping[product])
            {
                // The remove-ads marker is checked against the RemoveAds setting instead of
                // PurchasedUnlocks.
                if (unlock == "special:RemoveAds")
                {
                    if (!_settings.RemoveAds)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!_settings.PurchasedUnlocks.Contains(unlock))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
