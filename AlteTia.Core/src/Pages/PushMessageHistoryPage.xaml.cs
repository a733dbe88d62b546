/*
 * A detail page of a master-detail layout shows a selectable list above an ad banner and fits both
 * to the device's safe-area margins. OnAppearing hooks device-margin changes and an app ad-removal
 * event, and OnDisappearing unhooks both, so layout updates only while the page is on screen.
 * UpdateSafeAreaMargins branches on the RemoveAds setting.
 */
using System;

using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AlteTia.Core.Services;

namespace AlteTia.Core.Pages
{
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushMessageHistoryPage : MvxContentPage<ViewModels.PushMessageHistoryViewModel>
	{
		private readonly IDeviceInfoService _deviceInfo;
		private readonly IMvxMessenger _messenger;
		private MvxSubscriptionToken _subscriptionToken;


		public PushMessageHistoryPage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The strong reference keeps this handler alive until the token is released in
			// OnDisappearing. It re-lays out only when the ad-removal event arrives and the
			// setting is already true.
			_subscriptionToken = _messenger.Subscribe<Model.Messages.AppEvent>((e) =>
			{
				if (e.Event == Model.Messages.AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<Model.Settings.IAppSettings>().RemoveAds)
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

			if (_subscriptionToken != null)
			{
				_messenger.Unsubscribe<Model.Messages.AppEvent>(_subscriptionToken);
				_subscriptionToken = null;
			}
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if(sender is CollectionView listView)
			{
				// Clearing the selection at once leaves no highlight and lets the same item be
				// selected again.
				listView.SelectedItem = null;
			}
		}

		private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins();

		private void UpdateSafeAreaMargins()
		{
			Thickness deviceMargins = _deviceInfo.GetDeviceMargins();

			if (!Mvx.IoCProvider.Resolve<Model.Settings.IAppSettings>().RemoveAds)
			{
				// With ads, the banner takes the bottom inset, so the list needs no bottom margin
				// or footer.
				AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);

				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
				DataListView.Footer = null;
				DataListView.FooterTemplate = null;
			}
			else
			{
				AdMobView.Margin = new Thickness(0);
				AdMobGrid.HeightRequest = 0;
				AdMobGrid.Children.Clear();

				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
				// The template renders only for a non-null Footer. It pads the list with a
				// transparent spacer as tall as the bottom inset, so an inset of 34 leaves 34
				// units below the last item.
				DataListView.Footer = "Placeholder";
				DataListView.FooterTemplate = new DataTemplate(() =>
				{
					Grid footer = new Grid();
					footer.HeightRequest = deviceMargins.Bottom;
					footer.BackgroundColor = Color.Transparent;

					return footer;
				});
			}
		}
	}
}
