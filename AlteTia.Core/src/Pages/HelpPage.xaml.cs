/*
 * Lays out the help page so its ad banner and list stay clear of the device's safe-area margins.
 * While the page is visible it listens for device margin changes and for the app event about ad
 * removal, and re-applies the layout on each. Subscriptions are made in OnAppearing and dropped in
 * OnDisappearing, so the two must stay paired. With ads on, the banner takes the bottom inset;
 * once ads are removed, the ad grid is collapsed and emptied and a transparent list footer as tall
 * as the bottom inset takes its place.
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
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class HelpPage : MvxContentPage<HelpViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        private MvxSubscriptionToken _subscriptionToken;

        public HelpPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The strong reference keeps the handler alive until the token is released in
            // OnDisappearing. Layout is redone only when the event is RemoveAds and the setting
            // already reads true.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                {
                    UpdateSafeAreaMargins();
                }
            }, MvxReference.Strong, null);

            // This is added on every appearance, so the removal in OnDisappearing keeps handlers
            // from stacking.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            UpdateSafeAreaMargins();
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

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();

            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
                DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
                // Clearing both drops any footer left from an earlier call in the ad-free branch.
                DataListView.Footer = DataListView.FooterTemplate = null;
                return;
            }

            AdMobView.Margin = new Thickness(0);
            AdMobGrid.HeightRequest = 0;
            AdMobGrid.Children.Clear();

            DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
            // A non-null footer object is needed for FooterTemplate to be used, and the template
            // does not read it.
            DataListView.Footer = "Placeholder";
            DataListView.FooterTemplate = new DataTemplate(() =>
            {
                var footer = new Grid();
                // The height is fixed when the template is built, and each margin change rebuilds
                // it.
                footer.HeightRequest = deviceMargins.Bottom;
                footer.BackgroundColor = Color.Transparent;
                return footer;
            });
        }
    }
}
