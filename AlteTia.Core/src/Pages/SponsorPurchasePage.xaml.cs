/*
 * Keeps this sponsor purchase tab's content grid clear of the device's left and right safe-area
 * insets. While the page is visible it listens for the service's margin-change event and
 * recomputes the grid margin on appearing and on each change.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(WrapInNavigationPage = false, Position = TabbedPosition.Tab)]
    public partial class SponsorPurchasePage : MvxContentPage<SponsorPurchaseViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public SponsorPurchasePage()
        {
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies margins at once, since no change event fires for insets that changed while
            // hidden.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing stops the service from updating a page that is not showing.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();
            // Left inset 44 and right 0 give Thickness(54, 15, 10, 15).
            ContentGrid.Margin = new Thickness(10 + deviceMargins.Left, 15, 10 + deviceMargins.Right, 15);
        }
    }
}
