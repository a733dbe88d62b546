/*
 * A tabbed page that shows an equipment list, group filters, an ad area, a checklist summary and a
 * settings popup, and fits their margins to the device's safe-area insets. On construction and on
 * every appearance it subscribes to app events and device margin changes, then recomputes margins.
 * On disappearing it detaches both. The view model's GroupEntries flag picks whether the list
 * binds to grouped or ungrouped data. Scrolling the settings popup fades its close button.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlteTia.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Model.Settings;
using MvvmCross;
using AlteTia.Core.Controls;
using DLToolkit.Forms.Controls;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Services;
using AlteTia.Core.Model.Messages;
using MvvmCross.Plugin.Messenger;

namespace AlteTia.Core.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
	public partial class EquipmentMainPage : MvxContentPage<EquipmentMainViewModel> {
		private readonly IDeviceInfoService _deviceInfo;
		private readonly IMvxMessenger _messenger;

		/// <summary>
		/// A null token means no subscription is active. AppearingLogic checks it so the messenger
		/// handler and the margin handler are attached only once per appearance. OnDisappearing
		/// sets it back to null.
		/// </summary>
		private MvxSubscriptionToken _subscriptionToken;

		public EquipmentMainPage() {
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			InitializeComponent();
			DataListView.GroupHeaderTemplate = CreateGroupHeaderTemplate();
			DataListView.FlowColumnTemplate = CreateEquipmentTemplate();
			GroupFilterStack.ItemTemplate = CreateToggleItemTemplate();
			// This is also called from OnAppearing. The null-token guard stops a second
			// subscription there, so only the margins are recomputed.
			AppearingLogic();
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			AppearingLogic();
		}

		protected override void OnDisappearing() {
			base.OnDisappearing();
			_deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
			if (_subscriptionToken != null) {
				_messenger.Unsubscribe<AppEvent>(_subscriptionToken);
				_subscriptionToken = null;
			}
		}

		protected override void OnViewModelSet() {
			base.OnViewModelSet();
			// Rebinds the items source whenever GroupEntries changes, switching between the Data
			// and UngroupedData paths of the binding context.
			ViewModel.PropertyChanged += (s, e) => {
				if (e.PropertyName == nameof(EquipmentMainViewModel.GroupEntries)) {
					DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, ViewModel.GroupEntries ? "Data" : "UngroupedData");
				}
			};
			// Sets the first binding for the current GroupEntries value, since the handler above
			// fires only on later changes.
			DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, ViewModel.GroupEntries ? "Data" : "UngroupedData");
		}

		private void AppearingLogic() {
			if (_subscriptionToken == null) {
				// The strong reference keeps this handler alive until it is unsubscribed in
				// OnDisappearing.
				_subscriptionToken = _messenger.Subscribe<AppEvent>((e) => {
					if (e.Event == AppEvent.OccuredEvent.RemoveAds) {
						// Margins are recomputed only when RemoveAds is now true, which collapses
						// the ad area.
						if (Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds) {
							UpdateSafeAreaMargins();
						}
					}
				}, MvxReference.Strong);
				_deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
			}
			UpdateSafeAreaMargins();
		}

		private void OnDeviceMarginsChanged(object sender, EventArgs e) {
			UpdateSafeAreaMargins();
		}

		private void UpdateSafeAreaMargins() {
			Thickness deviceMargins = _deviceInfo.GetDeviceMargins();
			IAppSettings appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();

			ChecklistSummaryGrid.IsVisible = appSettings.ShowChecklistSummary;
			// With ads shown, the banner takes the bottom inset. Without ads, the bottom inset
			// goes to the progress text if the checklist summary is visible, and otherwise to a
			// transparent list footer of that height.
			if (!appSettings.RemoveAds) {
				AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
				DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);

				ProgressTextStack.Margin = new Thickness(10, 0);
			} else {
				AdMobView.Margin = new Thickness(0);
				AdMobGrid.HeightRequest = 0;
				AdMobGrid.Children.Clear();

				if (ChecklistSummaryGrid.IsVisible) {
					ProgressTextStack.Margin = new Thickness(10, 0, 10, deviceMargins.Bottom);
					DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
					DataListView.Footer = null;
				} else {

					ProgressTextStack.Margin = new Thickness(10, 0);
					DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);

					// A non-null Footer is needed for the FooterTemplate below to produce the
					// spacer grid.
					DataListView.Footer = "Placeholder";
					DataListView.FooterTemplate = new DataTemplate(() => {
						return new Grid {
							HeightRequest = deviceMargins.Bottom,
							BackgroundColor = Color.Transparent
						};
					});
				}
			}

			// The popup keeps a 20 unit margin on each side, with the side and bottom insets added
			// to it.
			SettingsPopupFrame.Margin = new Thickness(20 + deviceMargins.Left, 20, 20 + deviceMargins.Right, 20 + deviceMargins.Bottom);
		}

		void OnSettingsPopupScrollViewScrolled(object sender, ScrolledEventArgs e) {
			SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SettingsPopupCloseButton);
		}

		void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button) {
			// Opacity falls linearly with scroll depth. At a ScrollY of 0 it is 1, at 50 it is
			// 0.5, and at 100 or more it is clamped to 0. Taps are ignored once opacity drops
			// below 0.2, which is past a ScrollY of 80.
			double opacity = 1.0 - (scrollY / 100.0);
			button.Opacity = Math.Max(opacity, 0);
			button.InputTransparent = opacity < 0.2;
		}
	}
}
