/*
 * Lets the user pick groups of offline map files by tag, downloads the selected groups into the
 * map database directory and then opens the overworld map. ViewAppeared attaches the download
 * service events, the error messenger subscription and the connectivity handler, and builds the
 * checkbox options; ViewDisappeared detaches them, so the two calls must stay paired. The download
 * command only starts the transfer and shows the progress dialog. Progress and completion arrive
 * later through OnDownloadProgressChanged and OnDownloadFinished, which update the dialog, add the
 * downloaded files to the stored map settings and navigate.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class MapDownloadViewModel : MvxViewModel
    {
        private readonly IAppSettings _settings;
        private readonly IMvxMessenger _messenger;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxNavigationService _navigationService;
        private readonly IFileDownloadService _downloadService;
        private readonly ISQLiteService _databaseService;
        private readonly ICoreService _coreService;
        private readonly IMapDatabaseRepository _mapDatabaseRepository;
        private IProgressDialog _progressDialog;
        private MvxSubscriptionToken _errorMessageSubscriptionToken;

        /// <summary>
        /// True when no active profile is WiFi or Ethernet; with no profiles at all, All returns
        /// true and the warning is also shown.
        /// </summary>
        public bool ShowMobileConnectionWarning =>
            Connectivity.ConnectionProfiles.All(p => p != ConnectionProfile.WiFi && p != ConnectionProfile.Ethernet);

        public MapDownloadViewModel(IAppSettings settings, IMvxMessenger messenger, IUserDialogs userDialogs, IMvxNavigationService navigationService, ICoreService coreService, IFileDownloadService downloadService, ISQLiteService databaseService, IMapDatabaseRepository mapDatabaseRepository)
        {
            _settings = settings;
            _messenger = messenger;
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _downloadService = downloadService;
            _databaseService = databaseService;
            _coreService = coreService;
            _mapDatabaseRepository = mapDatabaseRepository;

            ToggleCheckboxCommand = new MvxCommand<CheckBox>(OnToggleCheckboxCommandExecute);
            DownloadMapDataCommand = new MvxCommand(OnDownloadMapDataCommandExecute);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Show ViewModel", new System.Collections.Generic.Dictionary<string, string> { { "viewModel", GetType().Name } });
        }

        /// <summary>
        /// Item for one download tag, bound to a checkbox. Its label is the resource string keyed
        /// "DB_MAPS_" + Tag + "_TAG", e.g. tag "north" looks up "DB_MAPS_north_TAG".
        /// </summary>
        public class DownloadViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            private bool _isSelected;

            public string Tag { get; }
            public string Text => AppResources.ResourceManager.GetString("DB_MAPS_" + Tag + "_TAG");
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    if (_isSelected == value)
                    {
                        return;
                    }

                    _isSelected = value;
                    OnPropertyChanged();
                }
            }

            /// <inheritdoc />
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public DownloadViewModel(string tag, bool isSelected)
            {
                Tag = tag;
                IsSelected = isSelected;
            }

            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }


        private DownloadViewModel[] _options;
        public DownloadViewModel[] Options
        {
            get => _options;
            private set
            {
                // Arrays compare by reference here, so each freshly built array from
                // SetupDownloadOptions always passes this check.
                if (Equals(Options, value))
                {
                    return;
                }
                _options = value;
                // The properties derived from Options are raised as well, because bindings on them
                // would otherwise keep the old values.
                RaisePropertyChanged(() => AllowMapDownload);
                RaisePropertyChanged(() => HasMultipleOptions);
                RaisePropertyChanged(() => Options);
            }
        }
        public bool HasMultipleOptions => Options?.Length > 1;
        public bool ShowDownloadProgress => _downloadService != null && _downloadService.IsRunning;



        public bool AllowMapDownload => Options != null && Options.Any(o => o.IsSelected);

        public MvxCommand<CheckBox> ToggleCheckboxCommand { get; }
        public MvxCommand DownloadMapDataCommand { get; }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            _downloadService.DownloadProgressChanged += OnDownloadProgressChanged;
            _downloadService.DownloadFinished += OnDownloadFinished;

            // A strong reference keeps the handler alive until ViewDisappeared unsubscribes with
            // this token; each error is shown as an alert on the main thread.
            _errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread<ErrorMessage>(error => _userDialogs.AlertAsync(error.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK), MvxReference.Strong);
            Connectivity.ConnectivityChanged += OnConnectivityChanged;

            // The dialog is created hidden, and the download and progress handlers show it later
            // with the progress reset.
            MainThread.BeginInvokeOnMainThread(() => _progressDialog = _userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = true,
                AutoShow = false
            }));

            // Both the settings list and the map rows are read once here; the delayed retry reuses
            // this same snapshot.
            var availableMaps = _settings.MapSettings.AvailableMaps;
            var allMaps = _mapDatabaseRepository.GetAll().ToArray();
            SetupDownloadOptions(availableMaps, allMaps);

            // try to initialize the options again after 3 seconds if no maps were on the device yet
            if (Options == null || !Options.Any())
            {
                // The retry runs on a worker thread and calls SetupDownloadOptions again after the
                // delay.
                Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(3));
                    SetupDownloadOptions(availableMaps, allMaps);
                });
            }

            RaisePropertyChanged(() => ShowMobileConnectionWarning);
        }

        private void SetupDownloadOptions(List<string> availableMaps, Map[] allMaps)
        {
            // A tag starts selected when at least one of its maps has a file not yet in
            // availableMaps. E.g. maps with files a and b and only a available: All is false, so
            // the tag is selected. A tag with no maps gives All true over an empty set and starts
            // unselected.
            Options = _mapDatabaseRepository.GetAllDownloadTags().Select(tag => new DownloadViewModel(tag, !allMaps.Where(m => m.Tag == tag).All(m => availableMaps.Contains(m.File)))).ToArray();
            // A single tag is checked automatically, so the user can download it without ticking
            // the box.
            if (!HasMultipleOptions && Options.Any())
            {
                Options.First().IsSelected = true;
            }
            RaisePropertyChanged(() => AllowMapDownload);
        }

        public override void ViewDisappeared()
        {
            Connectivity.ConnectivityChanged -= OnConnectivityChanged;
            _messenger.Unsubscribe<ErrorMessage>(_errorMessageSubscriptionToken);
            base.ViewDisappeared();
            _downloadService.DownloadProgressChanged -= OnDownloadProgressChanged;
            _downloadService.DownloadFinished -= OnDownloadFinished;
        }

        /// <summary>
        /// Flips the checkbox control directly; the bound IsSelected follows through the checkbox
        /// binding.
        /// </summary>
        private void OnToggleCheckboxCommandExecute(CheckBox checkBox)
        {
            checkBox.IsChecked = !checkBox.IsChecked;
        }

        /// <summary>
        /// Exceptions thrown here are swallowed, because the method is async void and the failure
        /// path is reported through OnDownloadFinished.
        /// </summary>
        private async void OnDownloadMapDataCommandExecute()
        {
            if (!AllowMapDownload)
            {
                return;
            }
            await RaisePropertyChanged(() => AllowMapDownload);
            // Sleep mode stays disabled while the download is being started; the finally block
            // restores the user's KeepScreenActive choice once StartDownloadAsync returns or
            // throws.
            _coreService.DisableSleepmode(true);
            try
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Starting map download");

                var selectedMaps =
                    Options.Where(o => o.IsSelected)
                        .Select(o => o.Tag)
                        .ToArray();

                if (!selectedMaps.Any())
                {
                    return;
                }

                // The dialog is reset to 0 % on the main thread before the download starts,
                // because it may still show the value from an earlier run.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _progressDialog.PercentComplete = 0;
                    _progressDialog.Title = AppResources.ProgressDialog_Loading;
                    _progressDialog.Show();
                });

                //only start a new download if the previous has finished
                if (!await _downloadService.StartDownloadAsync(_databaseService.GetDatabasePath(Database.MapDirectory), selectedMaps))
                {
                    //this error is covered in the DownloadFinished callback
                    _progressDialog.Hide();
                }
            }
            catch (Exception)
            {
                //no action required, since the error handling and cleanup is handled in the DownloadFinished callback
            }
            finally
            {
                _coreService.DisableSleepmode(_settings.KeepScreenActive);
                await RaisePropertyChanged(() => AllowMapDownload);
            }
        }

        /// <summary>
        /// Converts the percentage to an int with round-half-to-even, so 42.5 becomes 42. Off
        /// Android the title shows two decimals, e.g. "42.50%", formatted with the current
        /// culture's decimal separator.
        /// </summary>
        private void OnDownloadProgressChanged(object sender, double progress)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (!_progressDialog.IsShowing)
                {
                    _progressDialog.Show();
                }
                _progressDialog.PercentComplete = Convert.ToInt32(progress);
                _progressDialog.Title = Device.RuntimePlatform == Device.Android
                    ? AppResources.ProgressDialog_Loading
                    : $"{progress:F2}%";
            });
        }

        /// <summary>
        /// First forces the bar to 100 % and leaves it visible for 200 ms before hiding it. On
        /// success, response holds the downloaded file names; on failure, its first entry is the
        /// error text.
        /// </summary>
        private async void OnDownloadFinished(object sender, bool success, params string[] response)
        {
            OnDownloadProgressChanged(this, 100.0);
            await Task.Delay(200); //show the user that everything is done
            MainThread.BeginInvokeOnMainThread(() => { _progressDialog.Hide(); }); //download has finished, so hide the bar

            if (success)
            {
                // Each new file is added to the list, which is then assigned back through the
                // MapSettings setter and announced with DownloadedMapsChanged, so other views
                // reload their map lists.
                var newSettings = _settings.MapSettings;

                foreach (var file in response)
                {
                    if (!newSettings.AvailableMaps.Contains(file))
                    {
                        //insert the newly downloaded map file
                        //there should be no duplicate file in this list, but can't hurt to check
                        newSettings.AvailableMaps.Add(file);
                    }
                }

                _settings.MapSettings = newSettings;
                _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.DownloadedMapsChanged));

                //get overworld map and start view
                var overworldMapKey = (await _mapDatabaseRepository.GetAllAsync()).FirstOrDefault(m => m.Type == _mapDatabaseRepository.OverworldTypeKey && newSettings.AvailableMaps.Contains(m.File))?.Key;
                if (!string.IsNullOrEmpty(overworldMapKey))
                {
                    await _navigationService.Navigate<MapViewModel, string>(overworldMapKey);
                }
            }
            else
            {
                //an error occurred while downloading, so inform the user
                if (response.Any() && !string.IsNullOrEmpty(response.First()))
                {
                    _userDialogs.Alert(response.First(), AppResources.AlertDialog_Title_Error,
                        AppResources.AlertDialog_Action_OK);
                }
            }
            // Raised again so the download button re-evaluates AllowMapDownload after the finished
            // download.
            await RaisePropertyChanged(() => AllowMapDownload);
        }
        /// <summary>
        /// Only refreshes the warning binding, which re-reads the current connection profiles.
        /// </summary>
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            RaisePropertyChanged(() => ShowMobileConnectionWarning);
        }
    }
}
