/*
 * Keeps this tabbed list page's ad banner, list and settings popup inset by the device's safe-area
 * margins, and fades the popup's close button as the popup scrolls. The constructor and
 * OnAppearing both run AppearingLogic, which subscribes to app events and margin changes once and
 * then recomputes the layout. OnDisappearing drops both subscriptions, so the next appearance
 * subscribes again.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Controls;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class ItemListPage : MvxContentPage<ItemListViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Non-null exactly while the subscriptions are live, which stops repeated appearances from
        /// adding duplicate handlers.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public ItemListPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();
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
                // The strong subscription keeps its handler alive until it is unsubscribed here.
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    // Relayouts only when ads have actually been switched off.
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                        UpdateSafeAreaMargins();
                }, MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            UpdateSafeAreaMargins();
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins();

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // With ads, the banner takes the bottom inset. Without ads, the banner area collapses
            // and a transparent list footer as tall as the bottom inset pads the end of the list
            // instead.
            if (Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds == false)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();

                DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
                // The footer needs some value for FooterTemplate to be rendered.
                DataListView.Footer = "Placeholder";
                DataListView.FooterTemplate = new DataTemplate(() => new Grid { HeightRequest = margins.Bottom, BackgroundColor = Color.Transparent });
            }

            // A 20-unit gap on every side, with the left, right and bottom insets added.
            SettingsPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20 + margins.Bottom);
        }

        private void OnSettingsPopupScrollViewScrolled(object sender, ScrolledEventArgs e) => SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SettingsPopupCloseButton);

        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button)
        {
            // Opacity falls linearly with scroll depth: 0 gives 1, 50 gives 0.5, and 100 or more
            // is clamped to 0. Past a depth of 80 (opacity below 0.2), the button also stops
            // taking taps.
            var buttonOpacity = 1d - (scrollY / 100d);
            button.Opacity = Math.Max(buttonOpacity, 0d);
            button.InputTransparent = buttonOpacity < .2 ? true : false;
        }
    }
}
