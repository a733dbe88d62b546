/*
 * Keeps the page's list and ad banner clear of the device's safe-area insets, and collapses the
 * banner once ads are removed. While the page is visible, both the device service's margin-change
 * event and messenger AppEvent messages lead to UpdateSafeAreaMargins. OnDisappearing detaches
 * both, so a hidden page stops reacting.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public partial class TipsAndTricksPage : MvxContentPage<TipsAndTricksViewModel>
	{
		private readonly IDeviceInfoService _deviceInfo;
		private readonly IMvxMessenger _messenger;

		private MvxSubscriptionToken _subscriptionToken;

		public TipsAndTricksPage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			InitializeComponent();
		}

		#region Default
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// A strong reference keeps the handler alive, and the token is the only handle for
			// releasing it, so OnDisappearing must unsubscribe it.
			_subscriptionToken = _messenger.Subscribe<AppEvent>((e) =>
			{
				// A RemoveAds event only triggers a relayout if the setting is actually true.
				if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
				{
					UpdateSafeAreaMargins();
				}
			}, MvxReference.Strong);

			this._deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

			UpdateSafeAreaMargins();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			this._deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

			if (_subscriptionToken != null)
			{
				_messenger.Unsubscribe<AppEvent>(_subscriptionToken);
				_subscriptionToken = null;
			}
		}
		#endregion

		private void OnDeviceMarginsChanged(object sender, EventArgs e)
		{
			UpdateSafeAreaMargins();
		}
		private void UpdateSafeAreaMargins()
		{
			var deviceMargins = this._deviceInfo.GetDeviceMargins();

			if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
			{
				AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);

				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);

				// While ads show, the banner absorbs the bottom inset, so the list needs no footer
				// spacer.
				DataListView.Footer = DataListView.FooterTemplate = null;
			}
			else
			{
				AdMobView.Margin = new Thickness(0);
				AdMobGrid.HeightRequest = 0;

				AdMobGrid.Children.Clear();

				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
				// Footer must be non-null for FooterTemplate to be rendered.
				DataListView.Footer = "Placeholder";
				DataListView.FooterTemplate = new DataTemplate(() => {
					Grid grid = new Grid();
					// The bottom inset is captured when this method runs. For example, an inset of
					// 34 yields a 34-high transparent spacer, so the last rows can scroll above
					// the inset.
					grid.HeightRequest = deviceMargins.Bottom;
					grid.BackgroundColor = Color.Transparent;
					return grid;
				});
			}
		}
	}
}
