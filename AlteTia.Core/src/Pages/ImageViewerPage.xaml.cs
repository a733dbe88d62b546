/*
 * Shows the image viewer as a modal page and keeps its layout clear of the device's safe-area
 * insets. While the page is visible, a device-margin change or an ad-removal app event leads to
 * UpdateSafeAreaMargins, which reads the current insets and the ad setting. Subscriptions are made
 * in OnAppearing and released in OnDisappearing, so the two must stay paired.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile), MvxModalPresentation(WrapInNavigationPage = false)]
	public partial class ImageViewerPage : MvxContentPage<ImageViewerViewModel>
	{
		private readonly IDeviceInfoService _deviceInfo;
		private readonly IMvxMessenger _messenger;
		private MvxSubscriptionToken _subscriptionToken;

		public ImageViewerPage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The messenger holds this handler strongly, so the token must be unsubscribed on
			// disappearing or the page stays referenced.
			_subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
			{
				if (e.Event == AppEvent.OccuredEvent.RemoveAds)
				{
					// Relayout only when the setting is actually on, so the ad views are torn down
					// once.
					if (Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
						UpdateSafeAreaMargins();
				}
			}, MvxReference.Strong);

			_deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

			// Events report only later changes, so the current insets are applied here.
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

		private void OnDeviceMarginsChanged(object sender, EventArgs e)
		{
			UpdateSafeAreaMargins();
		}

		private void UpdateSafeAreaMargins()
		{
			var margin = _deviceInfo.GetDeviceMargins();

			if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
			{
				// With ads, the banner takes the bottom inset and the content gets none; for a
				// bottom inset of 34, AdMobView's bottom is 34 and ContentContainer's bottom is 0.
				AdMobView.Margin = new Thickness(margin.Left, 0, margin.Right, margin.Bottom);
				CloseButton.Margin = new Thickness(10 + margin.Left, 10 + margin.Top, 10 + margin.Right, 10);
				ContentContainer.Margin =
					new Thickness(margin.Left, margin.Top, margin.Right, 0);
				Description.Padding = new Thickness(margin.Left, 0, margin.Right, 0);
			}
			else
			{
				AdMobView.Margin = new Thickness(0);
				// The ad grid is collapsed and emptied, and the bottom inset moves to the content.
				// The close button keeps a 10-unit gap on each side, so a top inset of 44 gives a
				// top margin of 54.
				AdMobGrid.HeightRequest = 0;
				AdMobGrid.Children.Clear();
				CloseButton.Margin = new Thickness(10 + margin.Left, 10 + margin.Top, 10 + margin.Right, 10 + margin.Bottom);
				ContentContainer.Margin = new Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom);
				Description.Padding = new Thickness(margin.Left, 0, margin.Right, margin.Bottom);
			}
		}
	}
}
