/*
 * Shows a modal page with two layouts, one for portrait and one for landscape, chosen by page
 * size, and pads both by the device's safe-area insets. The insets come from a device-info service
 * resolved at construction. They are reapplied at construction, on each appearance and on the
 * service's margins-changed event, which the page listens to only while shown.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class CrossPlatformSyncPage : MvxContentPage<CrossPlatformSyncViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public CrossPlatformSyncPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            // Platform-specific configuration, so only iOS gets the form-sheet modal style.
            On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
            InitializeComponent();
            // Runs after InitializeComponent, because the named elements are assigned there; this
            // gives the first layout its insets.
            UpdateSafeAreaMargins();
        }

        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Register safe area change notifications
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Reapplied because insets may have changed while the page was hidden and
            // unsubscribed.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unregister safe area change notifications
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A square size counts as portrait.
            if (width > height)
            {
                VerticalContent.IsVisible = false;
                HorizontalContent.IsVisible = true;
            }
            else
            {
                VerticalContent.IsVisible = true;
                HorizontalContent.IsVisible = false;
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();

            // iOS ignores the top inset, and iOS tablets ignore all insets. Example: an iOS phone
            // with insets (left 44, top 47, right 44, bottom 34) gives the vertical panel a margin
            // of (54, 20, 54, 54).
            var TopMargin = Device.RuntimePlatform == "iOS" ? 0 : deviceMargins.Top;
            var BottomMargin = Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Bottom;
            var LeftMargin = Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Left;
            var RightMargin = Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Right;
            VerticalContentPanel.Margin = new Thickness(10 + LeftMargin, 20 + TopMargin, 10 + RightMargin, 20 + BottomMargin);
            // In landscape the image takes the left inset and the content panel the right inset.
            HorizontalImage.Margin = new Thickness(10 + LeftMargin, 10 + TopMargin, 10, 10 + BottomMargin);
            HorizontalContentPanel.Margin = new Thickness(10, 10 + TopMargin, 10 + RightMargin, 10 + BottomMargin);
            CloseButton.Margin = new Thickness(0, 10 + TopMargin, 10 + RightMargin, 0);
        }

#endregion
    }
}
