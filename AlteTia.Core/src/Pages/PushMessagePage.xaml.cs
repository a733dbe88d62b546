/*
 * Keeps the page's content stack clear of the device's edge margins. It resolves the device info
 * service once at construction. It then listens for margin changes only while the page is visible,
 * and reapplies left, right and bottom margins on each appearance and each change.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class PushMessagePage : MvxContentPage<PushMessageViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public PushMessagePage()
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

            // Removing the handler here pairs with the subscription in OnAppearing, so a hidden
            // page stops updating and repeated appearances never stack duplicate handlers.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, System.EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceSafeArea = _deviceInfo.GetDeviceMargins();

            // The top is always set to 0; for example, margins of left 10, top 44, right 10,
            // bottom 34 give Thickness(10, 0, 10, 34).
            this.ContentStack.Margin = new Thickness(deviceSafeArea.Left, 0, deviceSafeArea.Right, deviceSafeArea.Bottom);
        }
    }
}
