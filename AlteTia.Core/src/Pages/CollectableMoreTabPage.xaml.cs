/*
 * Keeps this tab's ad banner and list inset by the device's left and right safe-area margins, and
 * collapses the banner when the RemoveAds setting is on. While the page is shown, it listens for
 * margin changes and for RemoveAds app events, and stops listening on disappearing. A non-null
 * subscription token marks that both listeners are attached. Margins are recomputed on
 * construction, on each appearing, on each margin change, and on each RemoveAds event while the
 * setting is on.
 */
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
    public partial class CollectableMoreTabPage : MvxContentPage<CollectableMoreTabViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        private MvxSubscriptionToken _subscriptionToken;

        public CollectableMoreTabPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
            // Subscribes at construction, so the first OnAppearing finds a non-null token and only
            // refreshes margins.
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
            // Removing a handler that is not attached does nothing, so a disappearing before any
            // subscription causes no error.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void AppearingLogic()
        {
            // Both subscriptions are added only in this block, so repeated appearing never
            // attaches the margin handler twice.
            if (_subscriptionToken == null)
            {
                // Strong reference keeps the lambda alive until OnDisappearing unsubscribes it.
                _subscriptionToken = _messenger.Subscribe<AppEvent>((e) =>
                {
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds
                                    && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                    {
                        UpdateSafeAreaMargins();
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
            var safeMargins = _deviceInfo.GetDeviceMargins();

            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(safeMargins.Left, 0, safeMargins.Right, 0);
            }
            else
            {
                // Zero height plus clearing the children collapses the ad area; repeating this on
                // an empty grid changes nothing.
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            // The list gets side insets whether or not ads are shown.
            DataListView.Margin = new Thickness(safeMargins.Left, 0, safeMargins.Right, 0);
        }
    }
}
