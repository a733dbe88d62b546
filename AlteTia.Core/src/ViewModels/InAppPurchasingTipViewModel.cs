/*
 * Tip store tab with an optional sponsor listing whose opt-in, name and mail are read and written
 * straight through the app settings. OnPurchaseStarted validates the sponsor details and remembers
 * the product. The next purchase response reports it to the server only on success, and both a
 * response and an error clear the remembered product.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using AlteTia.Core.Services;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Store tab of the tips. A tip bought while listing as sponsor is reported to the server with
    /// the stored name and mail, as on the sponsor page.
    /// </summary>
    public class InAppPurchasingTipViewModel : InAppPurchasingUnlockViewModel
    {
        private readonly IAppSettings _settings;
        private readonly IHttpClientService _httpClientService;
        /// <summary>
        /// Set only between a validated sponsor purchase start and its response or error.
        /// </summary>
        private PurchasableProduct _sponsorPurchaseToReport;

        public override PurchasableProduct[] Products => HostViewModel?.TipProducts;

        public bool ListAsSponsor { get => _settings.ListAsSponsor; set => _settings.ListAsSponsor = value; }
        public string Name { get => _settings.SponsorName; set => _settings.SponsorName = value; }
        public string Mail { get => _settings.SponsorMail; set => _settings.SponsorMail = value; }

        public MvxCommand<CheckBox> ToggleCheckboxCommand { get; }

        public InAppPurchasingTipViewModel(IMvxMessenger messenger, IUserDialogs userDialogs, IInAppPurchaseService purchaseService,
            IAppSettings settings, IHttpClientService httpClientService)
            : base(messenger, userDialogs, purchaseService)
        {
            _settings = settings;
            _httpClientService = httpClientService;
            // Flips the check box's state on each call.
            ToggleCheckboxCommand = new MvxCommand<CheckBox>(checkBox => checkBox.IsChecked = !checkBox.IsChecked);
        }

        protected override void HandleInAppPurchaseResponse(InAppPurchaseResponse response)
        {
            if (response.Success && _sponsorPurchaseToReport != null)
            {
                // MicrosPrice is in millionths of the currency unit: 1990000 micros are reported
                // as 1.99.
                _httpClientService.ReportSponsoringPurchase(Name, Mail, _sponsorPurchaseToReport.Identifier, _sponsorPurchaseToReport.MicrosPrice / 1000000d, _sponsorPurchaseToReport.CurrencyCode);
            }

            // Cleared on every response, so a purchase is reported at most once.
            _sponsorPurchaseToReport = null;
        }

        protected override void HandleErrorMessage() => _sponsorPurchaseToReport = null;

        /// <summary>
        /// Listing as sponsor needs a valid mail and a name.
        /// </summary>
        protected override Task OnPurchaseStarted(PurchasableProduct product, out bool abort, out string message)
        {
            // Checked in order, mail before name, so with both invalid only the mail message is
            // returned; without sponsor listing nothing is checked.
            message = !ListAsSponsor ? null
                : !InAppPurchasingViewModel.IsValidMail(Mail) ? AppResources.InAppPurchasingViewModel_Sponsor_InvalidMail
                : string.IsNullOrWhiteSpace(Name) ? AppResources.InAppPurchasingViewModel_Sponsor_InvalidName
                : null;
            abort = message != null;
            // Remembered only when listing as sponsor and the purchase goes ahead.
            _sponsorPurchaseToReport = ListAsSponsor && !abort ? product : null;
            return Task.CompletedTask;
        }
    }
}
