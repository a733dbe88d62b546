using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlteTia.Core.Services;
using MvvmCross;
using AlteTia.Core.ViewModels;

namespace AlteTia.Core.Pages
{
    [MvxTabbedPagePresentationAttribute(TabbedPosition.Tab, WrapInNavigationPage=false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppPurchasingTipPage : MvxContentPage<InAppPurchasingTipViewModel>
    {
        readonly IDeviceInfoService _deviceInfo;

        public InAppPurchasingTipPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each subscription here is paired with the removal in OnDisappearing, so a hidden
            // page stops reacting to margin changes and is not subscribed twice when it reappears.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies the current margins right away, so the layout is correct before any change
            // event arrives.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();

            // Only the left and right device margins are added to a fixed 10 padding, and the
            // vertical margins stay at 15; for example, left 44 and right 0 give Thickness(54, 15,
            // 10, 15).
            ContentGrid.Margin = new Thickness(10 + margins.Left, 15, 10 + margins.Right, 15);
        }
    }
}
