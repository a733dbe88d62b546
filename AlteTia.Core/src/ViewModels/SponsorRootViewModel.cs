/*
 * Sets up the sponsor area and loads its data. Initialize first opens three child pages. Two of
 * them are SponsorViewModel pages that each receive this instance, a title, an icon name and a
 * filter on SponsorEntry. The third is the purchase page. It then downloads the sponsor list
 * through the HTTP client service into Sponsors, shows an error alert if the download throws, and
 * raises DataLoaded in either case.
 */
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Resources;
using System;
using System.Threading.Tasks;

namespace AlteTia.Core.ViewModels
{
    public class SponsorRootViewModel : MvxViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IHttpClientService _httpClientService;
        private readonly IMvxNavigationService _navigationService;
        private Sponsor[] sponsors;
        /// <summary>
        /// Compared case-insensitively against each entry's App value by the filter of the first
        /// sponsor page.
        /// </summary>
        public static string SponsorAppID => "com.ZalvaVex.AlteTia";

        public Sponsor[] Sponsors
        {
            get => sponsors;

            private set
            {
                // Reference equality, so every new array from a download raises the change.
                if (Equals(Sponsors, value)) return;

                sponsors = value;
                RaisePropertyChanged(() => Sponsors);
            }
        }

        public event EventHandler DataLoaded;

        public SponsorRootViewModel(IUserDialogs userDialogs, IHttpClientService httpClientService, 
            IMvxNavigationService navigationService)
        {
            _userDialogs = userDialogs;
            _httpClientService = httpClientService;
            _navigationService = navigationService;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await Task.Delay(100);
            await this._navigationService.Navigate<SponsorViewModel, (SponsorRootViewModel, string, string, Func<SponsorEntry, bool>)>(
                (this, AppResources.SponsorPage_ThisApp, "Sponsor_App.png", (e) => e.App?.ToLower() == SponsorAppID.ToLower()));
            await this._navigationService.Navigate<SponsorViewModel, (SponsorRootViewModel, string, string, Func<SponsorEntry, bool>)>(
                (this, AppResources.SponsorPage_AllApps, "Sponsor_All.png", (e) => true));
            await this._navigationService.Navigate<SponsorPurchaseViewModel>();

            try
            {
                await Task.Delay(100);

                var sponsors = await _httpClientService.GetSponsors()
                    .ConfigureAwait(false);
                this.Sponsors = sponsors;
            }
            catch
            {
                _userDialogs.Alert(
                    message: AppResources.SponsorRootViewModel_Initialize_DownloadError_Message,
                    title: AppResources.AlertDialog_Title_Error,
                    okText: AppResources.AlertDialog_Action_OK);
            }

            // Raised after both success and failure. Because of ConfigureAwait(false), it may be
            // raised off the original synchronization context.
            DataLoaded?.Invoke(this, new EventArgs());
        }
    }
}
