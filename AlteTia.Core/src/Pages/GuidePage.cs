/*
 * Keeps the guide page's ad banner and content clear of the device's safe area, and reapplies the
 * layout when the device margins change or an ad-removal event arrives while the page is shown. On
 * appearing it subscribes to both sources and lays out at once; on disappearing it detaches both.
 * With ads, the banner takes the left, right and bottom insets; without ads, the banner area
 * collapses and the view model gets the bottom inset.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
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
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class GuidePage : MvxContentPage<GuideViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        private MvxSubscriptionToken _subscriptionToken;

        public GuidePage()
        {
            // Both services are resolved before InitializeComponent, so they exist before any
            // lifecycle override runs.
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A strong reference keeps the handler alive until the token is unsubscribed in
            // OnDisappearing.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds)
                {
                    var settings = Mvx.IoCProvider.Resolve<IAppSettings>();
                    // Only the RemoveAds event with the setting turned on triggers a relayout;
                    // other AppEvent values are ignored.
                    if (settings.RemoveAds)
                    {
                        UpdateSafeAreaMargins();
                    }
                }
            }, MvxReference.Strong);

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Margins are applied immediately, without waiting for a change event.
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
            // Get safe area margins from the device info service
            var safeArea = _deviceInfo.GetDeviceMargins();

            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();
            if (!settings.RemoveAds)
            {
                // Manually add bottom padding for AdMobView to avoid it being covered by navigation bar
                AdMobView.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom);
                ContentView.Margin = new Thickness(0);
                ViewModel.SetSystemPadding(new Thickness(0));
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                // Zero height and no children free the banner's space entirely.
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
                ContentView.Margin = new Thickness(0);
                // For example, a bottom inset of 34 becomes padding (0,0,0,34) for the view model
                // to use.
                ViewModel.SetSystemPadding(new Thickness(0, 0, 0, safeArea.Bottom));
            }
           
        }

       
    }
}
