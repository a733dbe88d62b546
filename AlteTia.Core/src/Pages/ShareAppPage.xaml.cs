/*
 * Shows a modal share page that switches between a portrait and a landscape layout by its
 * allocated size and pads its panels by the device's safe-area margins. The constructor applies
 * margins once, and while the page is visible it reapplies them whenever the device info service
 * raises its change event. A static helper gives an element's position by summing offsets up its
 * parent chain.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using VisualElement = Xamarin.Forms.VisualElement;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class ShareAppPage
    {
        private readonly AlteTia.Core.Services.IDeviceInfoService _deviceInfo;
        
        public ShareAppPage()
        {
            // Resolved from the MvvmCross IoC container; supplies the margins and the change
            // event.
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<AlteTia.Core.Services.IDeviceInfoService>();
            this.On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
            InitializeComponent();
            // Must follow InitializeComponent, because it sets margins on elements that the XAML
            // creates.
            UpdateSafeAreaMargins();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the unsubscribe in OnDisappearing; margins are reapplied here because
            // they may have changed while the page was hidden.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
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
            // A square size such as 500x500 falls to the portrait layout.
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

        private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins();

        private void UpdateSafeAreaMargins()
        {
            var deviceMargins = _deviceInfo.GetDeviceMargins();
            // On iOS the top margin is always dropped, while bottom, left and right are dropped
            // only on iOS tablets.
            var marginTop = Device.RuntimePlatform == Device.iOS ? 0 : deviceMargins.Top;
            var marginBottom = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Bottom;
            var marginLeft = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Left;
            var marginRight = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : deviceMargins.Right;

            // With a left margin of 44, the panel's left margin becomes 54.
            VerticalContentPanel.Margin = new Thickness(10 + marginLeft, 20 + marginTop, 10 + marginRight, 20 + marginBottom);
            HorizontalImage.Margin = new Thickness(10 + marginLeft, 10 + marginTop, 10, 10 + marginBottom);
            HorizontalContentPanel.Margin = new Thickness(10, 10 + marginTop, 10 + marginRight, 10 + marginBottom);
            CloseButton.Margin = new Thickness(0, 10 + marginTop, 10 + marginRight, 0);
        }

        /// <summary>
        /// Adds the X and Y of the view and of each ancestor up to the one whose parent is
        /// FormsApp. For example, X=5 inside a parent at X=10 gives 15. Each parent is cast to
        /// VisualElement.
        /// </summary>
        internal static (double x, double y) GetScreenCoordinates(VisualElement view)
        {
            var absoluteX = view.X;
            var absoluteY = view.Y;
            if (view.Parent.GetType() != typeof(FormsApp))
            {
                var parent = (VisualElement) view.Parent;
                while (parent != null)
                {
                    absoluteX += parent.X;
                    absoluteY += parent.Y;
                    if (parent.Parent.GetType() != typeof(FormsApp))
                        parent = (VisualElement) parent.Parent;
                    else
                        parent = null;
                }
            }

            return (absoluteX, absoluteY);
        }
    }
}
