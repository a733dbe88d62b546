/*
 * Pads the content stack by the device's safe-area insets, resolving the device info service once
 * at construction and listening for margin changes only while the page is visible.
 */
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class InAppPurchasingUnlockPage : MvxContentPage<InAppPurchasingUnlockViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public InAppPurchasingUnlockPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies the current insets at once, because changes raised while the page was hidden
            // were not received.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the handler stops a hidden page from reacting, and keeps the service's
            // event from holding a reference to it.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, System.EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        /// <summary>
        /// Updates the content stack's margins according to the current device's safe area insets.
        /// </summary>
        private void UpdateSafeAreaMargins()
        {
            var insets = _deviceInfo.GetDeviceMargins();
            // Left, right and bottom add the inset to a fixed base, and top stays 15; insets of 0,
            // 0 and 34 give 10, 15, 10, 49.
            ContentStack.Margin = new Thickness(10 + insets.Left, 15, 10 + insets.Right, 15 + insets.Bottom);
        }
    }
}
