/*
 * Keeps the leaderboard page's ad banner and list inside the device's safe-area margins, and
 * collapses the ad area once ads are removed. While the page is visible, it listens for
 * device-margin changes and for app events. Both paths end in UpdateSafeAreaMargins, which reads
 * the current margins and the remove-ads setting. Subscriptions are made when the page appears and
 * dropped when it disappears, and the messenger token doubles as the flag that they are active.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeedrunLeaderboardPage : MvxContentPage<SpeedrunLeaderboardViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Null means no subscriptions are active, and AppearingLogic and OnDisappearing both key
        /// off this.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public SpeedrunLeaderboardPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();

            // The constructor and OnAppearing can both run AppearingLogic, so the token check
            // there prevents attaching the handlers twice.
            AppearingLogic();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppearingLogic();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                // A strong reference keeps the handler alive until OnDisappearing unsubscribes it.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    // Only a RemoveAds event arriving while the setting is true triggers a
                    // relayout.
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                        UpdateSafeAreaMargins();
                }, MvxReference.Strong);
                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            UpdateSafeAreaMargins();
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();

            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
            else
            {
                AdMobView.Margin = new Thickness(0);
                // A zero height plus the cleared children collapses the ad row.
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            // The list gets the horizontal insets whether or not ads are shown.
            DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
        }
    }
}
