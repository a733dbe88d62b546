using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

using AlteTia.Core.DependencyServices;
using AlteTia.Core.Resources;
using AlteTia.Resources;
using EssentialsShare = Xamarin.Essentials.Share;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Represents the view model for sharing the app
    /// </summary>
    public class ShareAppViewModel : MvxViewModel
    {
        /// <summary>
        /// Gets the url to share the app
        /// </summary>
        public static string StaticShareUrl => string.Format(Metadata.ShareAppUrlTemplate, Mvx.IoCProvider.Resolve<ICoreService>().GetIdentifier());

        /// <summary>
        /// Gets the url to share the app
        /// </summary>
        public string ShareUrl
        {
            // The value is rebuilt on every read from the identifier resolved through the IoC
            // container, so it always reflects the current identifier.
            get => StaticShareUrl;
            // Assigning never stores anything: ShareUrl is compared against itself and the setter
            // only raises a change notification when the value differs.
            set
            {
                if (string.Equals(ShareUrl, value, StringComparison.Ordinal)) return;

                RaisePropertyChanged(() => ShareUrl);
            }
        }

        /// <summary>
        /// Raises when the copy url command should execute
        /// </summary>
        public MvxAsyncCommand CopyUrlCommand { get; }

        /// <summary>
        /// Raises when the share link command should execute
        /// </summary>
        public MvxAsyncCommand ShareNowCommand { get; }

        /// <summary>
        /// Raises when the close command should execute
        /// </summary>
        public MvxCommand CloseCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ShareAppViewModel"/> class
        /// </summary>
        /// <param name="navigationService">Service to navigate between view models</param>
        public ShareAppViewModel(IMvxNavigationService navigationService)
        {
            // Both async commands read ShareUrl when executed, so the copied and shared links
            // always match the displayed one.
            CopyUrlCommand = new MvxAsyncCommand(OnCopyUrlCommandExecute);
            ShareNowCommand = new MvxAsyncCommand(OnShareNowCommandExecute);
            CloseCommand = new MvxCommand(() => navigationService.Close(this));
            
            // Every instance records one analytics event carrying its runtime type name, so
            // subclasses report under their own name.
            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                { "viewModel", GetType().Name }
            });
        }

        /// <summary>
        /// Raises when the copy url command should execute
        /// </summary>
        private async Task OnCopyUrlCommandExecute()
        {
            await Clipboard.SetTextAsync(ShareUrl);
        }

        /// <summary>
        /// Raises when the share link command should execute
        /// </summary>
        private async Task OnShareNowCommandExecute()
        {
            // The event is tracked before the share sheet opens, so it counts attempts even if the
            // user cancels.
            Analytics.TrackEvent("Share app triggered");

            // Title, Subject and Text all reuse the same resource string; only Uri carries the
            // link.
            var shareRequest = new ShareTextRequest
            {
                Uri = ShareUrl,
                Title = AppResources.ShareAppViewModel_ShareMessage_Title,
                Subject = AppResources.ShareAppViewModel_ShareMessage_Title,
                Text = AppResources.ShareAppViewModel_ShareMessage_Title
            };

            await EssentialsShare.RequestAsync(shareRequest);
        }
    }
}
