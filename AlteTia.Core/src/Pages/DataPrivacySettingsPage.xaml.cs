/*
 * Keeps this modal page's scrollable content clear of the device's safe-area insets. While the
 * page is visible it listens to the device-info service's margin-change event. On appearing, and
 * on each change, it reapplies the margins and jumps back to the top.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlteTia.Core.Services;
using MvvmCross;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class DataPrivacySettingsPage
    {
        private readonly IDeviceInfoService _deviceInfo;

        public DataPrivacySettingsPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            UpdateSafeAreaMargins();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so a hidden page stops reacting to
            // margin changes.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }
        private void UpdateSafeAreaMargins()
        {
            Thickness deviceMargins = _deviceInfo.GetDeviceMargins();
            ScrollView.Margin = new Thickness(0, deviceMargins.Top, 0, 0);
            // Adds a fixed 10 to each side inset, so a left inset of 44 gives a left margin of 54.
            ContentStack.Margin = new Thickness(10 + deviceMargins.Left, 5, 10 + deviceMargins.Right, deviceMargins.Bottom);
            // Not awaited, so the jump to the top happens without animation after the margins are
            // set.
            ScrollView.ScrollToAsync(0, 0, false);
        }
    }
}
