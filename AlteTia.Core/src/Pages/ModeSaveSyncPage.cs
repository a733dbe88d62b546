/*
 * Shows a modal page that switches between a portrait and a landscape layout by the page's aspect
 * ratio and pads both with the device's safe-area margins. The margins come from a device-info
 * service resolved through MvvmCross IoC. They are applied at construction, again on each
 * appearance, and whenever the service raises its change event while the page is visible. On iOS
 * the page is presented as a form sheet.
 */
using System;
using FFImageLoading.Forms;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxModalPresentation(WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModeSaveSyncPage : MvxContentPage<ModeSaveSyncViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public ModeSaveSyncPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);

            InitializeComponent();
            // Applies insets once before the first appearance, so the first layout already has
            // them.
            UpdateSafeAreaMargins();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed only while visible; the matching unsubscribe in OnDisappearing stops the
            // service's event from referencing a hidden page.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

            // Reapplied because the margins may have changed while the page was hidden.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A square size counts as portrait; for example, 800x600 shows the horizontal layout.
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
            Thickness deviceMargins = _deviceInfo.GetDeviceMargins();

            // On iOS the top inset is always dropped, and on iOS tablets every inset is dropped.
            // For example, an Android top margin of 24 gives VerticalContentPanel a top of 44.
            double spaceTop = Device.RuntimePlatform == Device.iOS ? 0 : deviceMargins.Top;
            double spaceBottom = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Bottom;
            double spaceLeft = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Left;
            double spaceRight = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Right;

            VerticalContentPanel.Margin = new Thickness(10 + spaceLeft, 20 + spaceTop, 10 + spaceRight, 20 + spaceBottom);
            // The image takes the left inset and the panel the right inset, so the edge where they
            // meet keeps a plain 10.
            HorizontalImage.Margin = new Thickness(10 + spaceLeft, 10 + spaceTop, 10, 10 + spaceBottom);
            HorizontalContentPanel.Margin = new Thickness(10, 10 + spaceTop, 10 + spaceRight, 10 + spaceBottom);
            CloseButton.Margin = new Thickness(0, 10 + spaceTop, 10 + spaceRight, 0);
        }
    }
}
