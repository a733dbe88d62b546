/*
 * Code-behind for a tabbed root page that insets its list, popups and ad banner by the device's
 * safe-area margins and collapses the ad area once ads are removed. Construction and every
 * appearance run the same setup, which subscribes once to margin changes and app messages and then
 * re-applies the margins; disappearing drops both, so the next appearance subscribes again. Once
 * the view model is set, the list's item source binding follows the grouping flag. Scrolling
 * either popup fades its close button.
 */
using System;
using Xamarin.Forms.Xaml;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using AlteTia.Core.Model.Data;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using DLToolkit.Forms.Controls;
using AlteTia.Core.Controls;
using System.Linq;
using AlteTia.Core.Model.Settings;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Root, WrapInNavigationPage = false)]
    public partial class CollectableGroupingPage : MvxContentPage<CollectableGroupingViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Null means no subscription is active; AppearingLogic relies on this to avoid subscribing
        /// twice, and OnDisappearing resets it.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public CollectableGroupingPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();
            // Runs before OnAppearing as well, so the null-token guard keeps the later call from
            // adding a second subscription or handler.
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

            if (_subscriptionToken is not null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The scroll is queued onto the main thread before the list is touched.
            ViewModel.ScrollToMapEntry += (s, entry) => MainThread.BeginInvokeOnMainThread(() => DataListView.FlowScrollTo(entry, ScrollToPosition.Start, false));
            ViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(AlteTia.Core.ViewModels.CollectableGroupingViewModel.GroupEntries))
                {
                    // The binding path is a view model property name, so flipping GroupEntries
                    // swaps the list between grouped and flat data.
                    DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, ViewModel.GroupEntries ? nameof(AlteTia.Core.ViewModels.CollectableGroupingViewModel.Data) : nameof(AlteTia.Core.ViewModels.CollectableGroupingViewModel.UngroupedData));
                }
            };

            // Sets the initial binding, because the handler above only reacts to later changes.
            DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, ViewModel.GroupEntries ? nameof(AlteTia.Core.ViewModels.CollectableGroupingViewModel.Data) : nameof(AlteTia.Core.ViewModels.CollectableGroupingViewModel.UngroupedData));
        }

        private void AppearingLogic()
        {
            if (_subscriptionToken is null)
            {
                // A strong reference keeps this closure alive until the explicit Unsubscribe in
                // OnDisappearing.
                _subscriptionToken = _messenger.Subscribe<AppEvent>((e) =>
                {
                    // Only a RemoveAds event whose setting is now true triggers a refresh.
                    if (e.Event is AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                        UpdateSafeAreaMargins();
                }, MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            UpdateSafeAreaMargins();
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins();

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();

            if (!settings.RemoveAds)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                // Removing the children takes the ad view out of the layout, and the zero height
                // collapses the space it used.
                AdMobGrid.Children.Clear();
            }

            ChecklistSummaryGrid.IsVisible = settings.ShowChecklistSummary;
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            // Popups keep a fixed 20-unit inset plus the side margin, so a left margin of 44 gives
            // a left inset of 64.
            PopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
            SettingsPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
        }
        private void OnPopupScrollViewScrolled(object sender, ScrolledEventArgs e) => SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, PopupCloseButton);
        private void OnSettingsPopupScrollViewScrolled(object sender, ScrolledEventArgs e) => SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SettingsPopupCloseButton);

        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button)
        {
            // Opacity falls linearly over the first 100 units of scroll: at 50 it is 0.5, and at
            // 150 it is -0.5, which is clamped to 0. Below 0.2, that is past 80 units, the button
            // stops taking touches.
            var opacity = 1 - (scrollY / 100);
            button.Opacity = Math.Max(opacity, 0);
            button.InputTransparent = opacity < 0.2;
        }
    }
}
