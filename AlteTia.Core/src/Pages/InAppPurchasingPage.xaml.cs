/*
 * Pads the purchasing page's content grid so it stays clear of the device's screen insets, both
 * when the page appears and whenever the device info service reports new margins. The handler is
 * attached on appearing and detached on disappearing, so live updates run only while the page is
 * shown.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        
        public InAppPurchasingPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies the margins at once, since the event may never fire while the page is open.
            UpdateSafeAreaMargins();
        }
        

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaching lets the service drop its reference to the page.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }
        
        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }
        
        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();
            const int margin = 15;
            // With left inset 44 and bottom inset 34, the margins become left 54, top 15, right 10
            // and bottom 49. The top ignores the device top inset.
            ContentGrid.Margin = new Xamarin.Forms.Thickness(10.0 + deviceMargins.Left, margin, 10.0 + deviceMargins.Right, margin + deviceMargins.Bottom);
        }
    }
}
