/*
 * Keeps the page's content panel clear of the device's safe-area insets while the page is visible.
 * The device info service is resolved once in the constructor. When the page appears it subscribes
 * to margin changes and applies the current margins; when it disappears it unsubscribes, so the
 * service stops updating a hidden page.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPage : MvxContentPage<InformationViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public InformationPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Apply the margins now as well, so the panel is right before any change event
            // arrives.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();
            // The device's top inset is not used, so top is a fixed 50. Bottom adds the inset to
            // 50, so a bottom inset of 34 gives a bottom margin of 84.
            ContentPanel.Margin = new Thickness(deviceMargins.Left, 50, deviceMargins.Right, 50 + deviceMargins.Bottom);
        }
    }
}
