/*
 * Keeps the page's ad banner and list clear of the device's safe-area insets while the page is
 * visible. On appearing it subscribes to device margin changes and to app events, then reapplies
 * margins at once, on each margin change, and when ads are removed. Disappearing drops both
 * subscriptions. Layout depends on the RemoveAds setting, which is read fresh on every update.
 */
using System;

using AlteTia.Core.ViewModels;

using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlteTia.Core.Services;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;

namespace AlteTia.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public partial class GuideSelectionPage : MvxContentPage<GuideSelectionViewModel>
	{
		private readonly IDeviceInfoService _deviceInfo;
		private readonly IMvxMessenger _messenger;

		/// <summary>
		/// Set only while the page is shown and null otherwise, so OnDisappearing can skip
		/// unsubscribing.
		/// </summary>
		private MvxSubscriptionToken _subscriptionToken;

		public GuideSelectionPage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The strong reference keeps this handler alive until OnDisappearing unsubscribes it.
			_subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
			{
				if (e.Event == AppEvent.OccuredEvent.RemoveAds)
				{
					var appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
					if (appSettings.RemoveAds)
						UpdateSafeAreaMargins();
				}
			}, MvxReference.Strong, null);

			_deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
			// Margins are applied once here because no change event need fire before the first
			// layout.
			UpdateSafeAreaMargins();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			_deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

			if (_subscriptionToken != null)
			{
				_messenger.Unsubscribe<AppEvent>(_subscriptionToken);
				_subscriptionToken = null;
			}
		}

		private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins();

		private void UpdateSafeAreaMargins()
		{
			var deviceMargins = _deviceInfo.GetDeviceMargins();
			var appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
			// While ads show, the banner takes the bottom inset, so the list needs no footer.
			if (!appSettings.RemoveAds)
			{
				AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
				DataListView.Footer = null;
				DataListView.FooterTemplate = null;
			}
			else
			{
				// With ads removed, the banner area collapses to zero height and the bottom inset
				// moves into a transparent list footer. For example, a bottom inset of 34 gives a
				// footer row 34 high.
				AdMobView.Margin = new Thickness(0);
				AdMobGrid.HeightRequest = 0;
				AdMobGrid.Children.Clear();

				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
				// The footer needs a non-null value for its template to render.
				DataListView.Footer = "Placeholder";
				DataListView.FooterTemplate = new DataTemplate(() => new Grid
				{
					HeightRequest = deviceMargins.Bottom,
					BackgroundColor = Color.Transparent
				});
			}
		}
	}
}
