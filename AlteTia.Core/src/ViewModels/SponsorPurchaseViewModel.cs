/*
 * Purchase page of the sponsor area, opened by SponsorRootViewModel. It adds no members and passes
 * all six injected services unchanged to the InAppPurchasingViewModel base constructor.
 */
using Acr.UserDialogs;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;

namespace AlteTia.Core.ViewModels
{
    public class SponsorPurchaseViewModel : InAppPurchasingViewModel
    {
        public SponsorPurchaseViewModel(IMvxMessenger messenger, IUserDialogs userDialogs, 
            IAppSettings settings, ICoreService coreService, IInAppPurchaseService purchaseService, 
            IHttpClientService httpClientService)
            : base(messenger, userDialogs, settings, coreService, purchaseService, httpClientService)
        {

        }
    }
}
