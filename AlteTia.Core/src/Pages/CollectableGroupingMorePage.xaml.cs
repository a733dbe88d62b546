/*
 * Code-behind for a tab page that shows map entries in a flow list and keeps the ad banner, the
 * list and two popups inset by the device's side margins. Margins are recomputed on appearing, on
 * device margin changes and when an app event reports that ads were removed. Those two
 * subscriptions are made together and released together on disappearing, with the token showing
 * whether they are active. Once the view model is set, the list's items source follows
 * GroupEntries, and scroll requests from the view model are run on the main thread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlteTia.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Services;
using Xamarin.Essentials;
using MvvmCross;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using MvvmCross.ViewModels;
using System.ComponentModel;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Controls;
using DLToolkit.Forms.Controls;

namespace AlteTia.Core.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class CollectableGroupingMorePage : MvxContentPage<CollectableGroupingMoreViewModel> {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Non-null exactly while the app event and margin change handlers are attached;
        /// AppearingLogic and OnDisappearing both rely on this.
        /// </summary>
        private MvxSubscriptionToken? _subscriptionToken;

        public CollectableGroupingMorePage() {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();

            // OnAppearing runs this again, but the null-token check in AppearingLogic stops it
            // from subscribing twice.
            AppearingLogic();
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            AppearingLogic();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            if (_subscriptionToken is not null) {
                // The subscription is strong, so the messenger keeps the handler until it is
                // unsubscribed here.
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        protected override void OnViewModelSet() {
            base.OnViewModelSet();

            ViewModel.ScrollToMapEntry += (object? s, MapEntry entry) => {
                // The scroll is posted to the main thread and puts the entry at the top of the
                // list without animation.
                MainThread.BeginInvokeOnMainThread(() => DataListView.FlowScrollTo(entry, ScrollToPosition.Start, false));
            };

            ViewModel.PropertyChanged += (object? s, PropertyChangedEventArgs e) => {
                if (e.PropertyName == nameof(CollectableGroupingMoreViewModel.GroupEntries)) {
                    // Switches the binding path, so GroupEntries true binds to Data and false
                    // binds to UngroupedData.
                    DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, ViewModel.GroupEntries ? nameof(ViewModel.Data) : nameof(ViewModel.UngroupedData));
                }
            };
            // Sets the first binding, because the handler above only runs after GroupEntries
            // changes.
            DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, ViewModel.GroupEntries ? nameof(ViewModel.Data) : nameof(ViewModel.UngroupedData));
        }

        private void AppearingLogic() {
            if (_subscriptionToken is null) {
                _subscriptionToken = _messenger.Subscribe<AppEvent>((AppEvent e) => {
                    // Margins are recomputed only when the event is RemoveAds and the setting
                    // confirms that ads are off, so the banner area collapses.
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds) {
                        UpdateSafeAreaMargins();
                    }
                }, MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            UpdateSafeAreaMargins();
        }

        private void OnDeviceMarginsChanged(object? sender, EventArgs e) {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins() {
            Thickness deviceInfoInsets = _deviceInfo.GetDeviceMargins();

            IAppSettings appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();

            // When ads are shown, the banner gets only the side insets; otherwise the grid's
            // height is set to zero and its children are removed.
            if (!appSettings.RemoveAds) {
                AdMobView.Margin = new Thickness(deviceInfoInsets.Left, 0, deviceInfoInsets.Right, 0);
            } else {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            ChecklistSummaryGrid.IsVisible = appSettings.ShowChecklistSummary;
            DataListView.Margin = new Thickness(deviceInfoInsets.Left, 0, deviceInfoInsets.Right, 0);
            // Each popup keeps 20 units on every side plus the side insets, so a left inset of 44
            // gives a left margin of 64.
            PopupFrame.Margin = new Thickness(20 + deviceInfoInsets.Left, 20, 20 + deviceInfoInsets.Right, 20);
            SettingsPopupFrame.Margin = new Thickness(20 + deviceInfoInsets.Left, 20, 20 + deviceInfoInsets.Right, 20);
        }

        private void OnPopupScrollViewScrolled(object sender, ScrolledEventArgs e) {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, PopupCloseButton);
        }

        private void OnSettingsPopupScrollViewScrolled(object sender, ScrolledEventArgs e) {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SettingsPopupCloseButton);
        }

        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button) {
            // Fades linearly over the first 100 units of scroll: 30 gives 0.7, 85 gives 0.15 and
            // also stops taps, and 150 is clamped to 0.
            var opacity = 1.0 - (scrollY / 100.0);
            button.Opacity = Math.Max(opacity, 0);
            button.InputTransparent = opacity < 0.2;
        }
    }
}
