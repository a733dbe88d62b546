/*
 * Fits a statistics page's ad banner and data list inside the device's safe-area margins, and
 * changes the layout once ads are removed. Services are resolved from the IoC container in the
 * constructor. OnAppearing subscribes to app messages and margin-change events and applies margins
 * at once. OnDisappearing undoes both subscriptions. Each path ends in UpdateSafeAreaMargins,
 * which reads the current margins and RemoveAds setting on every call.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Controls;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class StatisticPage : MvxContentPage<StatisticViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Set in OnAppearing and cleared in OnDisappearing, so null means no active subscription.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;
        public StatisticPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // With a strong reference the messenger keeps this handler alive until the Unsubscribe
            // in OnDisappearing.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                {
                    UpdateSafeAreaMargins();
                }
            }, MvxReference.Strong);
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies margins right away instead of waiting for the first change event.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
            // Nulling the token after unsubscribing makes a repeated call do nothing.
            if(_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();

            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                // With ads, the banner takes the bottom inset, so the list gets none and needs no
                // footer.
                AdMobView.Margin = new Xamarin.Forms.Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
                DataListView.Margin = new Xamarin.Forms.Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
                DataListView.Footer = null;
                DataListView.FooterTemplate = null;
            }
            else
            {
                AdMobView.Margin = new Xamarin.Forms.Thickness(0);
                // Collapses the ad area to zero height and drops its content.
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
                DataListView.Margin = new Xamarin.Forms.Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
                // The text is never displayed because the template below ignores it.
                DataListView.Footer = "Placeholder";
                DataListView.FooterTemplate = new Xamarin.Forms.DataTemplate(() =>
                {
                    var grid = new Xamarin.Forms.Grid();
                    // A transparent spacer as tall as the bottom inset. With a bottom inset of 34,
                    // the last row can scroll 34 units clear of it.
                    grid.HeightRequest = deviceMargins.Bottom;
                    grid.BackgroundColor = Xamarin.Forms.Color.Transparent;

                    return grid;
                });
            }
        }
    }
}
