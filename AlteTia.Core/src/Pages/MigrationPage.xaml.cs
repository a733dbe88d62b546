/*
 * Shows the migration page as a modal without a navigation bar and pads its scroll view and
 * content stack to the device's safe-area margins. Margins are applied when the page appears, and
 * again on each DeviceMarginsChanged event until the page disappears.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using AlteTia.Core.Services;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class MigrationPage : MvxContentPage<MigrationViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public MigrationPage()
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
            // Without detaching, each later OnAppearing would add another handler, so one margin
            // change would run the update several times.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();
            ScrollView.Margin = new Thickness(0, deviceMargins.Top, 0, 0);
            // The top inset goes on the scroll view, and the sides add to a fixed 10-unit gutter;
            // for example, a left margin of 44 gives 54.
            ContentStack.Margin = new Thickness(10 + deviceMargins.Left, 5, 10 + deviceMargins.Right, deviceMargins.Bottom);
            // Returns to the top without animation after the margins change; the returned task is
            // not awaited.
            ScrollView.ScrollToAsync(0, 0, false);
        }
    }
}
