/*
 * Code-behind for a map page. It connects view-model events, messenger notifications and device
 * inset changes to the map control and layout while the page is shown, and keeps margins, popup
 * widths and control positions in step. OnPageAppearing adds the handlers and OnPageDisappearing
 * removes them, so the two must stay paired. The flags _changeByMap and _changeBySlider stop the
 * zoom slider and the map from echoing each other's zoom changes. A row of six user marker buttons
 * fans out from one toggle button and collapses back after about five seconds unless something
 * cancels it; ButtonToggleLock guards these transitions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Controls;
using AlteTia.Core.Model;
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
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        /// <summary>
        /// Fixed order of the six placement buttons; a button's index decides which column it
        /// slides into when the row fans out.
        /// </summary>
        private readonly ImageButton[] _userMarkerButtons;
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        
        private MvxSubscriptionToken _subscriptionToken;
        /// <summary>
        /// Stop signal for the auto-hide loop started in ShowUserMarkersButtonClicked; that loop
        /// reads it from a thread-pool task.
        /// </summary>
        private bool _cancelHideUserMarkerButton;
        /// <summary>
        /// Number of popup inputs that currently have focus; the popup is top-aligned while this is
        /// above zero.
        /// </summary>
        private int _focusedInputFieldsCount;
        /// <summary>
        /// True only while a slider change is being pushed to the map, so the map's resulting zoom
        /// event is not written back to the slider.
        /// </summary>
        private bool _changeBySlider;
        /// <summary>
        /// True while the map drives the slider or the page is setting up, so the slider handler
        /// does not send zoom requests back to the map.
        /// </summary>
        private bool _changeByMap;

        public MapPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            
            InitializeComponent();
            Resources.Add("SpecialMapFilterEntryDataTemplate", CreateMapFilterEntryTemplate());
            Resources.Add("RegionMapFilterEntryDataTemplate", LoadDataTemplate());
            Resources.Add("DefaultMapFilterEntryDataTemplate", new DataTemplate(CreateMapFilterEntryView));
            MapLevelItems.ItemTemplate = new DataTemplate(CreateMapLevelView);
            // The loader receives this page as its single parent value.
            SearchResultItems.ItemTemplate = new DataTemplate(new SearchResultTemplateLoader { parentValues = new object[] { this } }.LoadDataTemplate);
            MapFilterGroupingItems.ItemTemplate = CreateMapFilterGroupingTemplate();
            // The buttons are created by InitializeComponent, so the array can only be built after
            // it.
            _userMarkerButtons = new[] { FirstUserMarkerButton, SecondUserMarkerButton, ThirdUserMarkerButton, FourthUserMarkerButton, FifthUserMarkerButton, SixthUserMarkerButton };
        }

        private void OnPageAppearing(object sender, EventArgs args)
        {
            try
            {
                // Set for the whole setup so that slider value changes raised while wiring up are
                // not forwarded to the map; finally resets it even if setup throws.
                _changeByMap = true;

                // A strong reference keeps this handler alive until OnPageDisappearing
                // unsubscribes it with the stored token.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
                {
                    // The margins are recalculated only when the remove-ads event arrives and the
                    // setting is actually on.
                    if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                    {
                        UpdateSafeAreaMargins();
                    }
                }, MvxReference.Strong);

                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

                var settings = Mvx.IoCProvider.Resolve<IAppSettings>();
                MapsuiMap.RegisterEvents(settings.MapInteraction, settings.AddUserMarkerAction);
                ViewModel.NavigateToMapPosition += OnNavigateToMapPosition;
                ViewModel.UpdateLayerForType += OnUpdateLayerForType;
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;

                ShowUserMarkersButton.IsVisible = ViewModel.ShowAddUserMarker;

                UpdateSafeAreaMargins();

                SetMapLevelSize();
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                _changeByMap = false;
            }
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            try
            {
                // Removes each handler added in OnPageAppearing, so showing the page again does
                // not attach duplicates.
                _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                ViewModel.UpdateLayerForType -= OnUpdateLayerForType;
                ViewModel.NavigateToMapPosition -= OnNavigateToMapPosition;
                MapsuiMap.UnregisterEvents();

                // The null check and reset let this method run more than once without a second
                // Unsubscribe.
                if (_subscriptionToken != null)
                {
                    _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                    _subscriptionToken = null;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e) 
            => UpdateSafeAreaMargins();

        private void OnUpdateLayerForType(object sender, string type) 
            => MapsuiMap.UpdateSingleLayer(type);

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Any property that changes the content or visibility of the map level panel
                // triggers a resize.
                case nameof(ViewModel.MapLevels):
                case nameof(ViewModel.ShowMapLevel):
                case nameof(ViewModel.ShowMapLevelButtons):
                case nameof(ViewModel.ShowMapLevelIcon):
                    SetMapLevelSize();
                    break;
            }
        }

        /// <summary>
        /// With ads, the bottom inset goes to the ad view and the other elements keep fixed bottom
        /// margins. Without ads, the ad area collapses and each element adds the inset itself. For
        /// example, with a bottom inset of 34, ControlGrid's bottom margin is 15 with ads and 49
        /// without.
        /// </summary>
        private void UpdateSafeAreaMargins()
        {
            var margin = _deviceInfo.GetDeviceMargins();
            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(margin.Left, 0, margin.Right, margin.Bottom);
                ControlGrid.Margin = new Thickness(15 + margin.Left, 0, 15 + margin.Right, 15);
                SearchResultGrid.Margin = new Thickness(margin.Left + 10, 0, margin.Right + 10, 15);
                PopupFrame.Margin = new Thickness(20 + margin.Left, 20, 20 + margin.Right, 20);
                SelectionPopupFrame.Margin = new Thickness(20 + margin.Left, 20, 20 + margin.Right, 20);
                FilterPopupFrame.Margin = new Thickness(20 + margin.Left, 20, 20 + margin.Right, 20);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
                ControlGrid.Margin = new Thickness(15 + margin.Left, 0, 15 + margin.Right, 15 + margin.Bottom);
                SearchResultGrid.Margin = new Thickness(margin.Left + 10, 0, margin.Right + 10, margin.Bottom + 15);
                PopupFrame.Margin = new Thickness(20 + margin.Left, 20, 20 + margin.Right, 20 + margin.Bottom);
                SelectionPopupFrame.Margin = new Thickness(20 + margin.Left, 20, 20 + margin.Right, 20 + margin.Bottom);
                FilterPopupFrame.Margin = new Thickness(20 + margin.Left, 20, 20 + margin.Right, 20 + margin.Bottom);
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // The wide layout is used only if the page fits 720 plus the popup's side margins.
            // With zero insets those margins are 20 each, so a page wider than 760 gets 720 and
            // anything else gets 360.
            if (Width > 720+FilterPopupFrame.Margin.Left+FilterPopupFrame.Margin.Right)
            {
                FilterPopupFrame.WidthRequest = 720;
            }
            else
            {
                FilterPopupFrame.WidthRequest = 360;
            }
        }

        /// <summary>
        /// Async void, so callers do not wait for it; when called from OnPageAppearing it finishes
        /// after _changeByMap has already been reset.
        /// </summary>
        private async void SetMapLevelSize()
        {
            // The sums below read child heights only after this pause.
            await Task.Delay(200);
            
            // 64 is both the minimum height and the height used when the level icon is hidden.
            double height = 64;
            if (ViewModel.ShowMapLevelIcon)
            {
                MapLevelStack.Margin = ViewModel.ShowMapLevelButtons ? new Thickness(0, 15) : new Thickness(0);
                // Children plus spacing plus stack margins, clamped to 64. Example: two 40-high
                // children, spacing 6 and margins of 15 give 40+40+6+30 = 116. With no children,
                // Count-1 is -1, and the clamp still yields 64.
                height = Math.Max(MapLevelStack.Children.Sum(c => c.Height + c.Margin.Top + c.Margin.Bottom)
                    + (MapLevelStack.Spacing * (MapLevelStack.Children.Count - 1)) + MapLevelStack.Margin.Top + MapLevelStack.Margin.Bottom, 64);
            }
            MapLevelGrid.HorizontalOptions = ViewModel.MapLevelOrientationRight ? LayoutOptions.End : LayoutOptions.Start;
            MapLevelGrid.HeightRequest = height;
        }
        
        private void OnNavigateToMapPosition(object sender, double longitude, double latitude, double? resolution) 
            => MapsuiMap.NavigateToPoint(longitude, latitude, resolution);

        private void OnZoomSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Ignores value changes made while the map is pushing its zoom into the slider.
            if (sender is Slider s && !_changeByMap)
            {
                try
                {
                    _changeBySlider = true;
                    MapsuiMap.ZoomToPercentage(s.Value);
                }
                finally
                {
                    _changeBySlider = false;
                }
            }
        }
        
        private void OnMapZoomChanged(object sender, double zoom)
        {
            // Zoom events caused by the slider are not echoed back into it.
            if (_changeBySlider) return;
            
            try
            {
                _changeByMap = true;
                // On the main thread, Xamarin.Essentials runs the action immediately, so the
                // slider is set while _changeByMap is still true.
                MainThread.BeginInvokeOnMainThread(() => ZoomSlider.Value = zoom);
            }
            finally
            {
                _changeByMap = false;
            }
        }

        private void OnMapSettingsSwitchChanged(object sender, ToggledEventArgs e)
        {
        }
        
        private void ShowUserMarkersButtonClicked(object sender, EventArgs e)
        {
            lock (ButtonToggleLock)
            {
                // Stops any auto-hide loop from an earlier click. The flag is cleared again below,
                // before a new loop starts.
                _cancelHideUserMarkerButton = true;
                ShowUserMarkersButton.FadeTo(0, 250).ContinueWith(t => MainThread.BeginInvokeOnMainThread(() => ShowUserMarkersButton.IsVisible = false));
                // ControlGrid is split into one column per button. Example: width 360 gives 60 per
                // column; with a 40-wide toggle, button i goes to 60*i + 10, that is 10, 70, 130
                // and so on.
                var width = ControlGrid.Width / _userMarkerButtons.Length;
                for (int i = 0; i < _userMarkerButtons.Length; i++)
                {
                    // Copy of the loop index so each queued lambda targets its own button.
                    var localCounter = i;
                    MainThread.BeginInvokeOnMainThread(() => _userMarkerButtons[localCounter].IsVisible = true);
                    _userMarkerButtons[i].FadeTo(1, 250);
                    _userMarkerButtons[i].TranslateTo(width * i + (width - ShowUserMarkersButton.Width) / 2, _userMarkerButtons[i].TranslationY, 250);
                }
                _cancelHideUserMarkerButton = false;
                Task.Run(async () =>
                {
                    // Polls 20 times at 250 ms, about five seconds, and exits early once any click
                    // or hide sets the cancel flag.
                    for (int i = 0; i < 20 && !_cancelHideUserMarkerButton; i++)
                    {
                        await Task.Delay(250);
                    }
                    if (_cancelHideUserMarkerButton)
                    {
                        return;
                    }
                    HideUserMarkerPlacementButtons();
                });
            }
        }

        private void UserMarkerButtonClicked(object sender, EventArgs e)
        {
            lock (ButtonToggleLock)
            {
                // Choosing a marker collapses the row, then shows the info label for about three
                // seconds.
                HideUserMarkerPlacementButtons();
                MainThread.BeginInvokeOnMainThread(() => InfoLabel.IsVisible = true);
                // Chain: fade in over 250 ms, wait 3 s, fade out on the main thread, then hide the
                // label.
                InfoLabel.FadeTo(1, 250).ContinueWith(t =>
                {
                    return Task.Delay(TimeSpan.FromSeconds(3)).ContinueWith(task =>
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            InfoLabel.FadeTo(0, 250).ContinueWith(x =>
                            {
                                MainThread.BeginInvokeOnMainThread(() => InfoLabel.IsVisible = false);
                            });
                        });
                    });
                });
            }
        }

        private void HideUserMarkerPlacementButtons()
        {
            // Ends any pending auto-hide loop so it cannot collapse the row a second time.
            _cancelHideUserMarkerButton = true;
            // The toggle reappears only if the view model still allows adding user markers.
            MainThread.BeginInvokeOnMainThread(() => ShowUserMarkersButton.IsVisible = ViewModel.ShowAddUserMarker);
            ShowUserMarkersButton.FadeTo(1, 250);
            
            var width = ControlGrid.Width / _userMarkerButtons.Length;
            // The toggle's own spot in the last column, where the buttons collapse. Example:
            // column 60 and toggle 40 give 5*60 + 10 = 310.
            var targetX = width * (_userMarkerButtons.Length-1) + (width - ShowUserMarkersButton.Width) / 2;
            foreach (var button in _userMarkerButtons)
            {
                button.TranslateTo(targetX, button.TranslationY, 250);
                button.FadeTo(0, 250).ContinueWith(t => MainThread.BeginInvokeOnMainThread(() => button.IsVisible = false));
            }
        }

        private void OnControlGridSizeChanged(object sender, EventArgs e)
        {
            // Also guards calls made before the constructor has filled the array or the controls
            // exist.
            if (ShowUserMarkersButton == null || _userMarkerButtons == null || !ViewModel.ShowAddUserMarker) return;
            
            lock (ButtonToggleLock)
            {
                var width = ControlGrid.Width / _userMarkerButtons.Length;
                var centered = width * (_userMarkerButtons.Length-1) + (width - ShowUserMarkersButton.Width) / 2;
                ShowUserMarkersButton.TranslationX = centered;
            
                // A visible toggle means the row is collapsed, so every button stacks under it;
                // otherwise each button is re-centred in its own column for the new width.
                if (ShowUserMarkersButton.IsVisible)
                {
                    foreach (var button in _userMarkerButtons)
                    {
                        button.TranslationX = centered;
                    }
                }
                else
                {
                    for (int i = 0; i < _userMarkerButtons.Length; i++)
                    {
                        _userMarkerButtons[i].TranslationX = width * i + (width - _userMarkerButtons[i].Width) / 2;
                    }
                }
            }
        }

        private void InputGotFocus(object sender, FocusEventArgs e) 
        {
            _focusedInputFieldsCount++;
            // A count rather than a flag keeps the popup top-aligned while focus moves between
            // inputs, whichever focus event arrives first.
            PopupFrame.VerticalOptions = _focusedInputFieldsCount>0? LayoutOptions.Start:LayoutOptions.Center;
            PopupScrollView.ScrollToAsync(0, 0, false);
        }
        
        private void InputLostFocus(object sender, FocusEventArgs e) 
        {
            _focusedInputFieldsCount--;
            PopupFrame.VerticalOptions = _focusedInputFieldsCount>0? LayoutOptions.Start:LayoutOptions.Center;
        }

        private void OnPopupScrollViewScrolled(object sender, ScrolledEventArgs e) 
            => SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, PopupCloseButton);

        private void OnSelectionPopupScrollViewScrolled(object sender, ScrolledEventArgs e) 
            => SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, SelectionPopupCloseButton);

        private void OnFilterPopupScrollViewScrolled(object sender, ScrolledEventArgs e) 
            => SetPopupCloseButtonOpacityForScrollDepth(e.ScrollY, FilterPopupCloseButton);

        private void SetPopupCloseButtonOpacityForScrollDepth(double scrollY, CommandGrid button)
        {
            // Opacity falls linearly with scroll: 0 gives 1, 50 gives 0.5, and 100 or more is
            // clamped to 0. Past a scroll of 80 the button also stops taking touches.
            double opacity = 1 - (scrollY / 100);
            button.Opacity = Math.Max(opacity, 0);
            button.InputTransparent = opacity < 0.2;
        }
    }
}
