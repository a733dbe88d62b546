/*
 * Keeps a tabbed collectable page's layout in step with the device's safe-area margins and the
 * ad-removal setting. Margins are recomputed when the page is built, each time it appears, when
 * the device reports a margin change, and when a messenger event reports that ads were removed.
 * These subscriptions are made on appearing and undone on disappearing. The page also scrolls its
 * list when the view model asks, and fades each popup's close button as the popup scrolls.
 */
using System;
using System.Linq;
using AlteTia.Core.Model.Data;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class CollectablePage : MvxContentPage<CollectableViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
        private readonly IMvxMessenger _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        /// <summary>
        /// Null means not subscribed. The constructor and OnAppearing both call AppearingLogic, so
        /// this check keeps the handlers from being attached twice.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public CollectablePage()
        {
            InitializeComponent();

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

            // This detaches what AppearingLogic attached. Resetting the token to null lets the
            // next OnAppearing subscribe again.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }
        
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The scroll is posted to the main thread, without animation, and places the requested
            // entry at the top of the list.
            ViewModel.ScrollToMapEntry += (s, entry) => MainThread.BeginInvokeOnMainThread(() => DataListView.FlowScrollTo(entry, ScrollToPosition.Start, false));
        }

        private void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                // A strong reference keeps this lambda alive until OnDisappearing unsubscribes it,
                // because nothing else holds the lambda.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds)
                    {
                        IAppSettings settings = Mvx.IoCProvider.Resolve<IAppSettings>();
                        // The page refreshes only on a RemoveAds event where the setting is now
                        // true, which collapses the ad area.
                        if (settings.RemoveAds)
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
            Thickness margins = _deviceInfo.GetDeviceMargins();
            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();

            if (!settings.RemoveAds)
            {
                // While ads are shown, the ad view takes only the horizontal safe-area insets.
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                // With ads removed, the ad grid is collapsed to zero height and its children are
                // removed.
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            ChecklistSummaryGrid.IsVisible = settings.ShowChecklistSummary;
            
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            // Popups keep a 20-unit inset on every side, widened by the horizontal safe-area
            // margins. For example, a left margin of 44 gives a left inset of 64.
            PopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
            SettingsPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
        }

        private void OnPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, PopupCloseButton);
        }

        private void OnSettingsPopupScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SettingsPopupCloseButton);
        }

        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, View button)
        {
            // Opacity falls linearly over the first 100 units of scroll: scrollY 30 gives 0.7, and
            // 150 gives -0.5, which is clamped to 0. Beyond 80 units the opacity is below 0.2, so
            // the button stops taking taps.
            double newOpacity = 1 - scrollY / 100;
            button.Opacity = Math.Max(newOpacity, 0);
            button.InputTransparent = newOpacity < 0.2;
        }
    }
}
