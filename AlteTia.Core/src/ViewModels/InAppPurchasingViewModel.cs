/*
 * Shows the store page for unlock and tip products and collects optional sponsor details that go
 * with a tip purchase. On the first appearance the product list is loaded in the background,
 * marked as purchased or not, split into unlock and tip lists, and sorted by a fixed identifier
 * order. While the view is visible, messenger subscriptions turn purchase responses and errors
 * into alerts and report sponsored tips to a server. The purchase command records which tip to
 * report before buying, and the response handler consumes and clears it. Sponsor details are read
 * back from the core service on every appearance and written back after each purchase and on
 * disappearing.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Microsoft.AppCenter.Analytics;

using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using AlteTia.Core.Services;
using AlteTia.Resources;

using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class InAppPurchasingViewModel : MvxViewModel
    {
        /// <summary>
        /// The messenger carries both directions: this class publishes ErrorMessage on failures and
        /// also subscribes to ErrorMessage and InAppPurchaseResponse, so its own failures come back
        /// as alerts.
        /// </summary>
        private readonly IMvxMessenger _messenger;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _settings;
        private readonly ICoreService _coreService;
        private readonly IInAppPurchaseService _purchaseService;
        private readonly IHttpClientService _httpClientService;

        /// <summary>
        /// One progress dialog is created in the constructor and reused; its title is swapped per
        /// operation and its showing state drives AllowExecution.
        /// </summary>
        private readonly IProgressDialog _progressDialog;

        /// <summary>
        /// Set only after products load successfully, so a failed load is retried on the next
        /// appearance.
        /// </summary>
        private bool _isLoaded;

        private MvxSubscriptionToken _inAppPurchaseResponseSubscriptionToken;
        private MvxSubscriptionToken _errorMessageSubscriptionToken;

        /// <summary>
        /// Set by the purchase command just before buying a tip while sponsoring is on; the
        /// response handler reports it once and clears it, and an error clears it too, so a later
        /// unrelated purchase is never reported against it.
        /// </summary>
        private PurchasableProduct _sponsorPurchaseToReport;

        // Invert for better binding
        public bool AllowExecution => _progressDialog?.IsShowing != true;

        private bool _showLoading;
        public bool ShowLoading
        {
            get { return _showLoading; }
            private set
            {
                if (_showLoading == value) return;
                _showLoading = value;

                // ShowInfoBackground is derived from ShowLoading, so it has to be raised as well
                // or bound views keep a stale value.
                RaisePropertyChanged(() => ShowInfoBackground);
                RaisePropertyChanged(() => ShowLoading);
            }
        }

        public bool ShowMessage => !string.IsNullOrEmpty(Message);

        private string _message;
        public string Message
        {
            get { return _message; }
            private set
            {
                if (string.Equals(_message, value)) return;
                _message = value;

                // ShowMessage and ShowInfoBackground are both derived from Message and must be
                // refreshed along with it.
                RaisePropertyChanged(() => ShowMessage);
                RaisePropertyChanged(() => ShowInfoBackground);
                RaisePropertyChanged(() => Message);
            }
        }

        public bool ShowInfoBackground => ShowLoading || ShowMessage;

        public bool ContainsUnlockProducts => UnlockProducts != null && UnlockProducts.Length > 0;
        public bool ContainsTipProducts => TipProducts != null && TipProducts.Length > 0;

        private PurchasableProduct[] _unlockProducts;
        public PurchasableProduct[] UnlockProducts
        {
            get { return _unlockProducts; }
            set
            {
                // Equals on arrays compares references, so assigning a new array with the same
                // contents still raises change notifications.
                if (Equals(UnlockProducts, value)) return;
                _unlockProducts = value;

                RaisePropertyChanged(() => ContainsUnlockProducts);
                RaisePropertyChanged(() => UnlockProducts);
            }
        }

        private PurchasableProduct[] _tipProducts;
        public PurchasableProduct[] TipProducts
        {
            get { return _tipProducts; }
            set
            {
                if (Equals(TipProducts, value)) return;
                _tipProducts = value;

                RaisePropertyChanged(() => ContainsTipProducts);
                RaisePropertyChanged(() => TipProducts);
            }
        }

        public bool ListAsSponsor
        {
            // No backing field: the value lives in IAppSettings, so the sponsor properties keep
            // their values across instances of this view model.
            get { return _settings.ListAsSponsor; }
            set
            {
                if (ListAsSponsor == value) return;
                _settings.ListAsSponsor = value;
                RaisePropertyChanged(() => ListAsSponsor);
            }
        }
        public string Name
        {
            get { return _settings.SponsorName; }
            set
            {
                if (string.Equals(Name, value, StringComparison.Ordinal)) return;
                _settings.SponsorName = value;
                RaisePropertyChanged(() => Name);
            }
        }
        public string Mail
        {
            get { return _settings.SponsorMail; }
            set
            {
                if (string.Equals(Mail, value, StringComparison.Ordinal)) return;
                _settings.SponsorMail = value;
                RaisePropertyChanged(() => Mail);
            }
        }

        public MvxAsyncCommand<string> PurchaseCommand { get; }
        public MvxAsyncCommand RestoreCommand { get; }
        public MvxCommand<CheckBox> ToggleCheckboxCommand { get; }

        public InAppPurchasingViewModel(IMvxMessenger messenger, IUserDialogs userDialogs, IAppSettings settings,
            ICoreService coreService,
            IInAppPurchaseService purchaseService, IHttpClientService httpClientService)
        {
            _messenger = messenger;
            _userDialogs = userDialogs;
            _settings = settings;
            _coreService = coreService;
            _purchaseService = purchaseService;
            _httpClientService = httpClientService;

            // AutoShow is false so the dialog appears only when a command calls Show.
            _progressDialog = _userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            PurchaseCommand = new MvxAsyncCommand<string>(OnPurchaseCommandExecute);
            RestoreCommand = new MvxAsyncCommand(OnRestoreCommandExecute);
            ToggleCheckboxCommand = new MvxCommand<CheckBox>(OnToggleCheckboxCommandExecute);

            // Logs one analytics event per construction, tagged with the concrete type name.
            Analytics.TrackEvent("Show ViewModel", new System.Collections.Generic.Dictionary<string, string>()
            {
                {"viewModel", GetType().Name}
            });
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (!_isLoaded)
            {
                // Loading runs inside Task.Run and is not awaited, so ViewAppearing returns at
                // once and the sponsor sync below runs while products are still loading.
                Task.Run(async () =>
                {
                    try
                    {
                        Message = AppResources.ProgressDialog_LoadingProducts;
                        ShowLoading = true;
                        await RaisePropertyChanged(() => AllowExecution);

                        // Every product's Purchased flag is computed before the lists are split,
                        // so tip products are also checked against the unlock mapping here.
                        PurchasableProduct[] products = (await _purchaseService.GetAllAvailableProductsAsync()).ToArray();

                        foreach (PurchasableProduct product in products)
                        {
                            product.Purchased = IsPurchased(product.Identifier);
                        }

                        // Apply product index for sorting
                        UnlockProducts = products
                            .Where(p => !p.IsTip)
                            .OrderBy(p => GetProductIndex(p.Identifier))
                            .ToArray();

                        // Tips use the same ordering as unlock products; products missing from the
                        // identifier list sort after all listed ones.
                        TipProducts = products
                            .Where(p => p.IsTip)
                            .OrderBy(p => GetProductIndex(p.Identifier))
                            .ToArray();

                        _isLoaded = true;
                    }
                    catch (Exception exc)
                    {
                        _messenger.Publish(new ErrorMessage(this, exc.Message, exc));
                    }
                    finally
                    {
                        // Runs whether loading succeeded or failed, so the loading banner and
                        // message are always cleared, after a short pause.
                        await Task.Delay(250); // Short delay for better waiting experience

                        if (ShowLoading) ShowLoading = false;
                        if (ShowMessage) Message = null;

                        await Task.Delay(250);

                        await RaisePropertyChanged(() => AllowExecution);
                    }
                });
            }

            // Read sponsor info again, as sponsor network could have changed that data
            var metadata = _coreService.GetSponsorInfo();

            // Each key is applied only when present, so a partial dictionary leaves the other
            // settings untouched.
            if (metadata != null && metadata.Any())
            {
                if (metadata.ContainsKey("ListAsSponsor"))
                {
                    // WriteSponsorInfo stores the flag with bool.ToString, giving "True" or
                    // "False", which Convert.ToBoolean reads back here.
                    bool listAsSponsor = Convert.ToBoolean(metadata["ListAsSponsor"]);
                    if (ListAsSponsor != listAsSponsor)
                        ListAsSponsor = listAsSponsor;
                }

                if (metadata.ContainsKey("Name"))
                {
                    string name = metadata["Name"];
                    if (Name != name)
                        Name = name;
                }

                if (metadata.ContainsKey("Mail"))
                {
                    string mail = metadata["Mail"];
                    if (Mail != mail)
                        Mail = mail;
                }
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // MvxReference.Strong keeps the handler alive without another reference, so
            // ViewDisappeared must unsubscribe or the handlers outlive the view.
            _inAppPurchaseResponseSubscriptionToken = _messenger.SubscribeOnMainThread<InAppPurchaseResponse>(
                response =>
                {
                    if (response.Success && _sponsorPurchaseToReport != null)
                    {
                        // Report sponsoring to server
                        _httpClientService.ReportSponsoringPurchase(Name, Mail, _sponsorPurchaseToReport.Identifier, _sponsorPurchaseToReport.MicrosPrice / 1000000d, _sponsorPurchaseToReport.CurrencyCode);
                    }

                    _sponsorPurchaseToReport = null;
                    // The alert title depends on response.Success; this message arrives for every
                    // response, not only for sponsored tips.
                    _userDialogs.AlertAsync(response.Message, response.Success ? AppResources.AlertDialog_Title_State : AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                },
                MvxReference.Strong);

            _errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread<ErrorMessage>(
                error =>
                {
                    _sponsorPurchaseToReport = null;
                    _userDialogs.AlertAsync(error.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                },
                MvxReference.Strong);
        }

        public override void ViewDisappeared()
        {
            // Saves whatever the user typed into the sponsor fields before leaving, even if
            // nothing was bought.
            WriteSponsorInfo();

            // Pairs with the two strong subscriptions made in ViewAppeared.
            _messenger.Unsubscribe<InAppPurchaseResponse>(_inAppPurchaseResponseSubscriptionToken);
            _messenger.Unsubscribe<ErrorMessage>(_errorMessageSubscriptionToken);

            base.ViewDisappeared();
        }

        private async Task OnPurchaseCommandExecute(string identifier)
        {
            try
            {
                // Ensure sponsor information
                if (TipProducts.Any(p => p.Identifier == identifier) && ListAsSponsor)
                {
                    // A non-empty mail must also round-trip through IsValidMail exactly, otherwise
                    // the purchase is not started.
                    if (string.IsNullOrWhiteSpace(Mail) || !IsValidMail(Mail))
                    {
                        _userDialogs.Alert(
                            AppResources.InAppPurchasingViewModel_Sponsor_InvalidMail,
                            AppResources.AlertDialog_Title_Error,
                            AppResources.AlertDialog_Action_OK
                        );

                        // Returning here still runs the finally block, so the sponsor details
                        // entered so far are saved.
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(Name) && (Name?.Length ?? 0) < 2)
                    {
                        _userDialogs.Alert(
                            AppResources.InAppPurchasingViewModel_Sponsor_InvalidName,
                            AppResources.AlertDialog_Title_Error,
                            AppResources.AlertDialog_Action_OK
                        );

                        return;
                    }

                    // Only recorded after the validation passes; non-tip purchases, and tips with
                    // sponsoring off, leave the field null and are not reported.
                    _sponsorPurchaseToReport = TipProducts.First(p => p.Identifier == identifier);
                }

                _progressDialog.Title = AppResources.ProgressDialog_PurchaseProduct;
                _progressDialog.Show();

                // Showing the dialog flips AllowExecution to false; raising it lets bound buttons
                // disable while the purchase runs.
                await RaisePropertyChanged(() => AllowExecution);
                await _purchaseService.PurchaseAsync(identifier);
                // Only unlock products are refreshed; tip flags stay as computed at load.
                UpdatePurchaseState();
            }
            catch (Exception exc)
            {
                _messenger.Publish(new ErrorMessage(this, exc.Message, exc));
            }
            finally
            {
                // IsShowing is checked so the early validation returns, which never showed the
                // dialog, do not call Hide.
                if (_progressDialog.IsShowing) _progressDialog.Hide();

                // Brief pause before re-enabling execution, so controls are not re-enabled the
                // moment the dialog closes.
                await Task.Delay(200);

                await RaisePropertyChanged(() => AllowExecution);
                WriteSponsorInfo();
            }
        }

        private async Task OnRestoreCommandExecute()
        {
            try
            {
                _progressDialog.Title = AppResources.ProgressDialog_RestoringPurchases;
                _progressDialog.Show();

                await RaisePropertyChanged(() => AllowExecution);
                // Restore returns through the same path as a purchase: settings change, then
                // UpdatePurchaseState recomputes each unlock product's flag.
                await _purchaseService.RestoreUnlockAsync();
                UpdatePurchaseState();
            }
            catch (Exception exc)
            {
                _messenger.Publish(new ErrorMessage(this, exc.Message, exc));
            }
            finally
            {
                if (_progressDialog.IsShowing) _progressDialog.Hide();

                await Task.Delay(200);

                await RaisePropertyChanged(() => AllowExecution);
            }
        }

        private void OnToggleCheckboxCommandExecute(CheckBox checkBox)
        {
            // Just invert
            checkBox.IsChecked = !checkBox.IsChecked;
        }

        private void UpdatePurchaseState()
        {
            // Update purchase state of the unlock products
            foreach (PurchasableProduct product in UnlockProducts)
            {
                // Recomputed from settings, so this reflects any unlocks the purchase or restore
                // just stored.
                product.Purchased = IsPurchased(product.Identifier);
            }
        }

        /// <summary>
        /// Returns the position of the identifier in the fixed identifier list, used as a sort key.
        /// For a list a, b, c, "b" gives 1 and an unknown "z" gives 3, the list length, so unknown
        /// products sort last while OrderBy keeps their relative order.
        /// </summary>
        private int GetProductIndex(string identifier)
        {
            int index = 0;

            foreach (string productIdentifier in Metadata.InAppPurchaseAllProductIdentifiers)
            {
                if (identifier == productIdentifier) return index;
                index++;
            }

            return index;
        }

        /// <summary>
        /// A product counts as purchased only if it has a mapping entry and every unlock it maps to
        /// is held. "special:RemoveAds" is checked against the RemoveAds flag, any other entry
        /// against PurchasedUnlocks. A mapping entry with no unlocks returns true.
        /// </summary>
        private bool IsPurchased(string product)
        {
            if (!Metadata.InAppPurchaseUnlockMapping.ContainsKey(product))
            {
                return false;
            }

            // Check every unlock required for the product
            foreach (string unlock in Metadata.InAppPurchaseUnlockMapping[product])
            {
                if (unlock == "special:RemoveAds" && !_settings.RemoveAds)
                {
                    return false;
                }
                if (unlock != "special:RemoveAds" && !_settings.PurchasedUnlocks.Contains(unlock))
                {
                    return false;
                }
            }

            return true;
        }
        internal static bool IsValidMail(string mail)
        {
            try
            {
                var addr = new MailAddress(mail);
                return addr.Address == mail;
            }
            catch
            {
                return false;
            }
        }

        private void WriteSponsorInfo()
        {
            // Writes only when a name or mail is set; with both empty, the stored sponsor info is
            // left as it was.
            if (!string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(Mail))
            {
                // Allow to remove being listed as sponsor
                _coreService.SetSponsorInfo(new System.Collections.Generic.Dictionary<string, string>
                {
                    {"ListAsSponsor", ListAsSponsor.ToString()},
                    {"Name", Name},
                    {"Mail", Mail},
                });
            }
        }
    }
}
