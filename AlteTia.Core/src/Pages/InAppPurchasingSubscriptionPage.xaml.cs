/*
 * Sets up the safe-area layout and the animated terms popup for a subscription tab page. On
 * appearing, the page subscribes to device margin changes and applies the current margins at once;
 * on disappearing, it unsubscribes. Once the view model is set, changes to ShowInfo either slide
 * and fade the popup in over a fading backdrop, or animate both out and then hide the backdrop.
 */
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;

namespace AlteTia.Core.Pages
{
    [MvxTabbedPagePresentation(WrapInNavigationPage = false, Position = TabbedPosition.Tab)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppPurchasingSubscriptionPage : MvxContentPage<InAppPurchasingSubscriptionViewModel>
    {
        /// <summary>
        /// Resolved once in the constructor and used both for reading margins and for the change
        /// event.
        /// </summary>
        private readonly IDeviceInfoService _deviceInfo;
        
        public InAppPurchasingSubscriptionPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // This subscription is paired with the removal in OnDisappearing, so updates arrive
            // only while the page is shown and repeated appearances don't stack handlers.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies the current margins now, so the layout is correct before any change event
            // arrives.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "ShowInfo":
                    var vm = ViewModel;
                    
                    if (vm == null)
                    {
                        break;
                    }

                    if (vm.ShowInfo)
                    {
                        // The popup starts transparent and a quarter of the display height below
                        // its resting place, then slides to 0 and fades in over 500 ms.
                        SubscriptionTermsPopup.TranslationY = DeviceDisplay.MainDisplayInfo.Height / 4;
                        SubscriptionTermsPopup.Opacity = 0;
                        SubscriptionTermsBackground.Opacity = 0;
                        SubscriptionTermsBackground.IsVisible = true;
                        SubscriptionTermsBackground.FadeTo(1, 500, Easing.Linear);
                        SubscriptionTermsPopup.FadeTo(1, 500, Easing.SpringIn);
                        SubscriptionTermsPopup.TranslateTo(0, 0, 500, Easing.SpringIn);
                        break;
                    }

                    SubscriptionTermsPopup.TranslateTo(0, DeviceDisplay.MainDisplayInfo.Height / 4, 1000, Easing.SpringOut);
                    SubscriptionTermsPopup.FadeTo(0, 1000, Easing.SpringOut);
                    // The backdrop is hidden only after its 1000 ms fade completes. ContinueWith
                    // may run off the UI thread, so the change is marshalled back to it.
                    SubscriptionTermsBackground.FadeTo(0, 1000, Easing.Linear).ContinueWith((state) =>
                    {
                        MainThread.BeginInvokeOnMainThread(() => { SubscriptionTermsBackground.IsVisible = false; });
                    });
                    break;
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var thickness = _deviceInfo.GetDeviceMargins();

            // Only the horizontal insets are added; the vertical margin stays fixed at 15. For
            // example, insets of 44 left and 0 right give a margin of (54, 15, 10, 15).
            ContentGrid.Margin = new Thickness(10 + thickness.Left, 15, 10 + thickness.Right, 15);
        } 
    }
}
