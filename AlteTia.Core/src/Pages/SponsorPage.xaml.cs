/*
 * Keeps the ad banner and data list clear of the device's left and right safe-area margins, and
 * collapses the ad area once ads are removed. Subscriptions to AppEvent messages and to the
 * margins-changed event are made when the page is built or appears, and dropped when it
 * disappears. Every trigger ends in UpdateSafeAreaMargins, which reads the current margins and
 * settings each time.
 */
using FFImageLoading.Transformations;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class SponsorPage : MvxContentPage<SponsorViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Non-null only while both subscriptions are live, so it also guards the margins event
        /// handler.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public SponsorPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();
            
            // Runs before the first OnAppearing so margins apply at once; the token guard stops
            // that later call from subscribing twice.
            AppearingLogic();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AppearingLogic();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            if(_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void AppearingLogic()
        {
            if(_subscriptionToken == null)
            {
                // A strong reference keeps the handler alive until the explicit Unsubscribe in
                // OnDisappearing.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    if(e.Event == AppEvent.OccuredEvent.RemoveAds)
                    {
                        var settings = Mvx.IoCProvider.Resolve<IAppSettings>();
                        if(settings.RemoveAds)
                        {
                            UpdateSafeAreaMargins();
                        }
                    }
                }, MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            UpdateSafeAreaMargins();
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();

            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();

            // With ads removed, the grid is given zero height and its children are cleared, which
            // nothing here restores if the setting turns false again.
            if(!settings.RemoveAds)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            // The list is inset either way; for example, margins of 44 on the left and right give
            // Thickness(44, 0, 44, 0).
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
        }
    }
}
