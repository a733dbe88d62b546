/*
 * Keeps the ad banner and page content clear of the device's safe-area insets, recomputing margins
 * when the page appears, when the device service reports new margins, and when a RemoveAds app
 * event arrives with that setting on. The messenger subscription and the margins handler are
 * attached in OnAppearing and detached in OnDisappearing, so they are active only while the page
 * is shown. It also scrolls the list to a step whenever the view model raises ScrollToStep.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.ViewModels;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using AlteTia.Core.Controls;
using MvvmCross;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class SpeedrunPage : MvxContentPage<SpeedrunViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        private MvxSubscriptionToken _subscriptionToken;

        public SpeedrunPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A strong reference keeps the lambda alive inside the messenger, so the token must be
            // released in OnDisappearing.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                {
                    UpdateSafeAreaMargins();
                }
            }, MvxReference.Strong);

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            // The null check and reset make a second disappearance without an appearance in
            // between do nothing.
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.ScrollToStep += (s, step) =>
            {
                // UI elements may only be touched on the main thread, so the scroll is queued
                // there.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DataListView.FlowScrollTo(step, ScrollToPosition.Center, true);
                });
            };
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margin = _deviceInfo.GetDeviceMargins();
            var hideAds = Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds;
            // The bottom inset goes to whatever sits lowest: with ads, margins of Left 0, Right 0,
            // Bottom 34 give the banner a bottom of 34 and the content 0; without ads, the banner
            // grid collapses and the content takes the 34.
            if (!hideAds)
            {
                AdMobView.Margin = new Thickness(margin.Left, 0, margin.Right, margin.Bottom);
                StartContentStack.Margin = new Thickness(margin.Left, 0, margin.Right, 0);
                RunContentGrid.Margin = new Thickness(margin.Left, 0, margin.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
                StartContentStack.Margin = new Thickness(margin.Left, 0, margin.Right, margin.Bottom);
                RunContentGrid.Margin = new Thickness(margin.Left, 0, margin.Right, margin.Bottom);
            }
        }
    }
}
