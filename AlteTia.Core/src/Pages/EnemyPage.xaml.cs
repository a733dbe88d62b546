/*
 * Lays out the enemy list tab and its ad banner so they respect the device's left and right
 * safe-area insets, and collapses the banner once ads have been removed. Subscriptions to margin
 * changes and app events are made on creation and on each appearance, guarded by the messenger
 * token so only one is active at a time, and are released on disappearing. Scroll requests from
 * the view model are forwarded to the list on the main thread.
 */
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace AlteTia.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxTabbedPagePresentation(Position = TabbedPosition.Tab, WrapInNavigationPage = false)]
	public partial class EnemyPage : MvxContentPage<EnemyViewModel>
	{
		private readonly IDeviceInfoService _deviceInfo;
		private readonly IMvxMessenger _messenger;

		/// <summary>
		/// Null whenever no app-event subscription is active; AppearingLogic and OnDisappearing use
		/// it to pair each subscribe with an unsubscribe.
		/// </summary>
		private MvxSubscriptionToken _subscriptionToken;

		public EnemyPage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			this.InitializeComponent();

			// Runs here as well as in OnAppearing; the null-token guard keeps the second call from
			// subscribing twice.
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

			if (_subscriptionToken != null)
			{
				_messenger.Unsubscribe<AppEvent>(_subscriptionToken);
				// Clearing the token lets the next AppearingLogic call subscribe again.
				_subscriptionToken = null;
			}
		}

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            ViewModel.ScrollToEnemy += (s, entry) =>
            {
                // Scrolling touches the list view, so it is posted to the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DataListView.FlowScrollTo(entry, ScrollToPosition.Start, false);
                });
            };
        }

        #region Logic

        private void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                // A strong reference keeps the handler alive until OnDisappearing unsubscribes it;
                // only a RemoveAds event with the setting now true re-runs the layout.
                _subscriptionToken = _messenger.Subscribe<AppEvent>((e) =>
                {
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds)
                    {
                        var isAdRemoved = Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds;

                        if (isAdRemoved)
						{
                            UpdateSafeAreaMargins();
                        }
                    }
                }, MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            UpdateSafeAreaMargins();
        }

        #endregion

        #region Event Handling

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        #endregion

        #region Helpers

        private void UpdateSafeAreaMargins()
		{
			var margins = _deviceInfo.GetDeviceMargins();

            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                // With ads removed the banner is collapsed for good: zero height and no children.
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
            }

            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
		}

		#endregion
	}
}
