/*
 * Keeps a tabbed MvvmCross page's layout fitted to the device's side margins and the ad setting,
 * and fades popup close buttons as their content scrolls. The constructor and every OnAppearing
 * call AppearingLogic, which subscribes to app events and margin changes when not already
 * subscribed and then reapplies margins. OnDisappearing removes both, so the next appearance
 * subscribes again. UpdateSafeAreaMargins reads margins and settings fresh on each call.
 */
using System;
using System.Linq;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Controls;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectableMorePage : MvxContentPage<CollectableMoreViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Null means not subscribed; AppearingLogic checks it so handlers are added only once per
        /// appearance cycle.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public CollectableMorePage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();
            // Running it here sets margins before the first appearance; the token check stops
            // OnAppearing from subscribing a second time.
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

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The scroll is posted to the main thread so the list view is only touched on the UI
            // thread.
            ViewModel.ScrollToMapEntry += (s, entry) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DataListView.FlowScrollTo(entry, ScrollToPosition.Start, false);
                });
            };
        }

        private void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                // A strong reference keeps the handler alive until OnDisappearing unsubscribes it.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    if (e.Event ==  AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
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
            var margins = _deviceInfo.GetDeviceMargins();
            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();
            if (!settings.RemoveAds)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                // With ads removed, the ad row collapses to zero height and loses its children.
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            ChecklistSummaryGrid.IsVisible = settings.ShowChecklistSummary;

            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            // Each popup keeps a 20-unit inset plus the device side margin: a left margin of 44
            // gives 64.
            PopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
            SettingsPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
        }

        private void OnPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, PopupCloseButton);
        }

        private void OnSettingsPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SettingsPopupCloseButton);
        }

        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button)
        {
            const double maxScroll = 100d;
            // Opacity falls linearly over the first 100 units of scroll. At scrollY 50 it is 0.5.
            // At 150 it is -0.5, which is clamped to 0. Taps pass through once opacity drops below
            // 0.2, which means past scrollY 80.
            var newOpacity = 1 - (scrollY / maxScroll);
            button.Opacity = Math.Max(newOpacity, 0);
            button.InputTransparent = newOpacity < 0.2;
        }
    }
}
