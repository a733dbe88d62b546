/*
 * Shows a modal page in one of two layouts, picked by whether the width exceeds the height, and
 * pads its panels by the device's safe-area insets. The device info service is resolved once when
 * the page is built. The page listens for inset changes only while visible. All margins are
 * recomputed when the page appears and when the service reports new insets.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxModalPresentationAttribute(WrapInNavigationPage=false)]
    public partial class AndroidNavigationTutorialPage : MvvmCross.Forms.Views.MvxContentPage<AlteTia.Core.ViewModels.AndroidNavigationTutorialViewModel> {
        
        private readonly Services.IDeviceInfoService _deviceInfo;

        public AndroidNavigationTutorialPage() {
            // Resolved from the MvvmCross IoC container before InitializeComponent runs.
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<Services.IDeviceInfoService>();

            InitializeComponent();
        }

        /// <summary>
        /// Margins are reapplied on each appearance because inset changes made while hidden are
        /// missed once the handler is detached.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            
            // Subscribe to system bar margins changes
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

            // Update current system bar margins
            UpdateSafeAreaMargins();
        }

        /// <summary>
        /// Pairs with OnAppearing so repeated appearances never stack duplicate handlers.
        /// </summary>
        protected override void OnDisappearing() {
            base.OnDisappearing();
            
            // Unsubscribe to system bar margins changes
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }
        
        /// <summary>
        /// A square size, where width equals height, falls through to the vertical layout.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

            // Enable horizontal layout if page width > page height
            if (width > height) {
                VerticalContent.IsVisible = false;
                HorizontalContent.IsVisible = true;
                
                return;
            }

            // Enable vertical layout
            VerticalContent.IsVisible = true;
            HorizontalContent.IsVisible = false;
        }
        
        private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins();
        
        private void UpdateSafeAreaMargins() {
            // Get current display safe area insets
            var insets = _deviceInfo.GetDeviceMargins();
            
            // Update vertical version margins
            VerticalContentPanel.Margin = new Thickness(10 + insets.Left, 5 + insets.Top, 10 + insets.Right, 5 + insets.Bottom);
            
            // Update horizontal version margins
            HorizontalImage.Margin = new Thickness(15 + insets.Left, 10 + insets.Top, 10, 10 + insets.Bottom);
            HorizontalContentPanel.Margin = new Thickness(10, 15 + insets.Top, 15 + insets.Right, 15 + insets.Bottom);
            CloseButton.Margin = new Thickness(0, 10 + insets.Top, 10 + insets.Right, 0);
        }
    }
}
