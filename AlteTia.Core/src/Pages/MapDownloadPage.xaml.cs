/*
 * Keeps the ad banner and the page content clear of the device's safe-area margins, and collapses
 * the banner once ads are removed. OnAppearing attaches a messenger subscription and a
 * margin-change handler and applies margins at once; OnDisappearing detaches both, so the two must
 * stay paired.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class MapDownloadPage : MvxContentPage<MapDownloadViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Held only so OnDisappearing can unsubscribe; null while the page is not shown.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public MapDownloadPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribe for settings changed event
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                // Acts only on the ads-removed event and only when the setting is now true, so
                // other AppEvents leave the layout alone.
                if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                {
                    UpdateSafeAreaMargins();
                }
            }, MvxReference.Strong);

            // Subscribe for the device margins changed evet to adjust the page margins accordingly
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

            // Update the safe area margins
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Detaching here stops the device service from calling back into a page that has left
            // the screen.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        /// <summary>
        /// Top margin is always 0. With margins left 10, right 10, bottom 34 and ads shown, the
        /// banner gets (10,0,10,34) and the content (10,0,10,0); with ads removed, the content
        /// takes the bottom 34 instead.
        /// </summary>
        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();

            if (Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                // Clearing the children takes the ad view out of the layout, not just its margin.
                AdMobGrid.Children.Clear();
                ContentGrid.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
            }
            else
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                ContentGrid.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }            
        }
    }
}
