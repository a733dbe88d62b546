/*
 * Keeps the ad banner and data list inset by the device's left and right safe-area margins, and
 * collapses the ad area once ads are removed. Margin-change and app-event subscriptions are made
 * on construction or appearing and dropped on disappearing, and each path ends by recomputing the
 * margins.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Forms.Views;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class EnemyStrategyPage : MvxContentPage<EnemyStrategyViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// A null token means the page is not subscribed. It guards both the messenger subscription
        /// and the margin-event handler.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public EnemyStrategyPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
            // OnAppearing runs this again later. The token check stops a second subscription, so
            // only the margins are recomputed.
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
            if (_subscriptionToken == null) return;
            _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
            _subscriptionToken = null;
        }

        private void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                // A strong reference keeps the handler alive until OnDisappearing unsubscribes it.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    // Reacts only to a RemoveAds event when the setting is already true. Other
                    // events are ignored.
                    if (e.Event != AppEvent.OccuredEvent.RemoveAds || !Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds) return;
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
            Thickness margin = _deviceInfo.GetDeviceMargins();
            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                // Only the side margins are applied; top and bottom stay zero.
                AdMobView.Margin = new Thickness(margin.Left, 0, margin.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                // Zero height plus cleared children leaves no ad space on later appearances.
                AdMobGrid.Children.Clear();
            }
            DataListView.Margin = new Thickness(margin.Left, 0, margin.Right, 0);
        }
    }
}
