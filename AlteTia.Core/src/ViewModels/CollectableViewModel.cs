/*
 * Shows one group of collectable map entries as a filterable, sortable checklist tab. Prepare
 * receives the group's entries and keys. Initialize then restores the group's saved done-filter
 * and sort choices and runs the first search. SearchCommand rebuilds Data from the full entry set
 * whenever the filter, done-filter or sort choice changes. Progress text and the parent title
 * count the done flags of all entries, not just the visible ones. The settings-popup commands save
 * the two choices per group in the app's checklist settings.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class CollectableViewModel : MvxViewModel<CollectableRootViewModel.CollectableDataModel>, ICollectableTabViewModel, ITitleTabViewModel
    {
        #region Private Fields
        readonly IAppSettings _appSettings;

        /// <summary>
        /// Every entry of the group as received in Prepare; searches filter this set into Data and
        /// never replace it.
        /// </summary>
        MapEntry[] _allData;

        readonly IMvxNavigationService _navigationService;

        readonly IProgressDialog _progressDialog;

        string _titleKey;

        string _groupKey;

        string _header;

        string _footer;

        string _filter;

        string _icon;

        MapEntry _selectedEntry;

        bool _showEntryPopup;

        bool _showSettingsPopup;

        /// <summary>
        /// 0 shows all entries, 1 only entries not done, 2 only done entries; any other value
        /// behaves like 0 in the search.
        /// </summary>
        int _showDoneIndex;

        /// <summary>
        /// 0 keeps the entry order, and any other value reverses it (see SortData).
        /// </summary>
        int _sortOrderIndex;

        MvxCommand _showSettingsCommand;

        MvxCommand _resetSettingsCommand;

        MvxCommand _hideSettingsCommand;
        #endregion

        #region Public Properties
        public string GroupKey
        {
            get => _groupKey;
            private set
            {
                if (string.Equals(_groupKey, value, StringComparison.Ordinal))
                    return;
                _groupKey = value;
                RaisePropertyChanged(nameof(GroupKey));
            }
        }

        public string Filter
        {
            get => _filter;
            set
            {
                if (_filter == value)
                    return;
                _filter = value;
                RaisePropertyChanged(nameof(Filter));
                // Clearing the filter reruns the search at once so all entries come back; a
                // non-empty filter only takes effect when SearchCommand is executed.
                if (string.IsNullOrEmpty(_filter))
                    SearchCommand.Execute();
            }
        }

        /// <summary>
        /// Percentage of done entries over the whole group, e.g. 50 done of 200 gives 100 / 200 *
        /// 50 = 25 and a title like "&lt;tab title&gt; - 25.00%".
        /// </summary>
        public string ParentTitle
            => $"{AppResources.ResourceManager.GetString(_titleKey)} - {(100f / _allData.Length * _allData.Count(d => d.IsDone)):F2}%";

        public string TabTitle => AppResources.ResourceManager.GetString(_titleKey);

        public string ProgressText
        {
            get
            {
                var length = _allData.Length;
                // Both counts are padded to the digit count of the total, e.g. 120 entries give
                // the format "{0:D3} / {1:D3}" and 7 done shows as "007 / 120".
                var digits = length.ToString().Length;
                var format = "{0:D" + digits + "} / {1:D" + digits + "}";
                return string.Format(format, _allData.Count(d => d.IsDone), length);
            }
        }

        public string Icon
        {
            get => _icon;
            private set
            {
                if (string.Equals(_icon, value, StringComparison.Ordinal))
                    return;
                _icon = value;
                RaisePropertyChanged(nameof(Icon));
            }
        }

        public MapEntry SelectedEntry
        {
            get => _selectedEntry;
            set
            {
                if (object.Equals(_selectedEntry, value))
                    return;
                _selectedEntry = value;
                RaisePropertyChanged(nameof(SelectedEntry));
            }
        }

        public bool ShowEntryPopup
        {
            get => _showEntryPopup;
            set
            {
                if (_showEntryPopup == value)
                    return;
                _showEntryPopup = value;
                RaisePropertyChanged(nameof(ShowEntryPopup));
            }
        }

        public bool ShowSettingsPopup
        {
            get => _showSettingsPopup;
            private set
            {
                if (_showSettingsPopup == value)
                    return;
                _showSettingsPopup = value;
                RaisePropertyChanged(nameof(ShowSettingsPopup));
            }
        }

        public int ShowDoneIndex
        {
            get => _showDoneIndex;
            set
            {
                if (_showDoneIndex == value)
                    return;
                _showDoneIndex = value;
                RaisePropertyChanged(nameof(ShowDoneIndex));
                // Changing the done-filter refreshes Data without the loading dialog.
                SearchCommand.ExecuteAsync(false);
            }
        }

        public int SortOrderIndex
        {
            get => _sortOrderIndex;
            set
            {
                if (_sortOrderIndex == value)
                    return;
                _sortOrderIndex = value;
                RaisePropertyChanged(nameof(SortOrderIndex));
                // Reordering also reruns the full search, because SortData is only applied inside
                // it.
                SearchCommand.ExecuteAsync(false);
            }
        }

        public string Header
        {
            get
            {
                // An empty resource key means no header, so null is returned instead of looking up
                // an empty name.
                if (string.IsNullOrEmpty(_header))
                    return null;
                return AppResources.ResourceManager.GetString(_header);
            }
        }

        public string Footer
        {
            get
            {
                if (string.IsNullOrEmpty(_footer))
                    return null;
                return AppResources.ResourceManager.GetString(_footer);
            }
        }

        MapEntry[] _data;
        public MapEntry[] Data
        {
            get => _data;
            private set
            {
                // Arrays compare by reference here, so each new search result raises a change even
                // when its items are the same.
                if (object.Equals(Data, value))
                    return;
                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        public MvxAsyncCommand<bool> SearchCommand { get; }

        public MvxAsyncCommand<MapEntry> OpenGuideCommand { get; }

        public MvxAsyncCommand<MapEntry> NavigateToMapCommand { get; }

        public MvxCommand HideMapEntryCommand { get; }

        public MvxCommand ShowSettingsCommand
        {
            get => _showSettingsCommand;
            set
            {
                if (object.Equals(_showSettingsCommand, value))
                    return;
                _showSettingsCommand = value;
                RaisePropertyChanged(nameof(ShowSettingsCommand));
            }
        }

        public MvxCommand ResetSettingsCommand
        {
            get => _resetSettingsCommand;
            set
            {
                if (object.Equals(_resetSettingsCommand, value))
                    return;
                _resetSettingsCommand = value;
                RaisePropertyChanged(nameof(ResetSettingsCommand));
            }
        }

        public MvxCommand HideSettingsCommand
        {
            get => _hideSettingsCommand;
            set
            {
                if (object.Equals(_hideSettingsCommand, value))
                    return;
                _hideSettingsCommand = value;
                RaisePropertyChanged(nameof(HideSettingsCommand));
            }
        }
        #endregion

        #region Events
        public event ScrollToMapEntryHandler ScrollToMapEntry;
        #endregion

        #region Constructors
        public CollectableViewModel(IUserDialogs userDialogs, IAppSettings appSettings, IMvxNavigationService navigationService) : base()
        {
            _appSettings = appSettings;

            _navigationService = navigationService;

            // The progress dialog is created once, hidden, and reused by every search that asks
            // for a loading indicator.
            _progressDialog = userDialogs.Progress(new ProgressDialogConfig()
                {
                    Title = AppResources.ProgressDialog_Loading,
                    IsDeterministic = false,
                    AutoShow = false
                });

            SearchCommand = new MvxAsyncCommand<bool>(OnSearchCommandExecute);
            OpenGuideCommand = new MvxAsyncCommand<MapEntry>(OnOpenGuideCommandExecute);
            NavigateToMapCommand = new MvxAsyncCommand<MapEntry>(OnNavigateToMapCommandExecute);
            HideMapEntryCommand = new MvxCommand(OnHideMapEntryCommandExecute);

            ShowSettingsCommand = new MvxCommand(() => ShowSettingsPopup = true);
            ResetSettingsCommand = new MvxCommand(OnResetSettingsCommandExecute);
            HideSettingsCommand = new MvxCommand(OnHideSettingsCommandExecute);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Derives the resource and icon names from the group key, e.g. key "A" gives title key
        /// "CollectablePage_A_Title" and icon "Tab_A.png"; it has to run before Initialize, which
        /// reads GroupKey.
        /// </summary>
        public override void Prepare(CollectableRootViewModel.CollectableDataModel parameter)
        {
            _allData = parameter.Data.ToArray();
            _titleKey = "CollectablePage_" + parameter.Key + "_Title";
            _header = parameter.Header;
            _footer = parameter.Footer;
            GroupKey = parameter.Key;
            Icon = "Tab_" + parameter.Key + ".png";
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Saved choices go into the backing fields rather than the properties, so restoring
            // them starts no search per value; a value that fails to parse sets 0, a missing one
            // leaves the field as it is.
            var showDoneIndex = _appSettings.ChecklistSettings[GroupKey + "::ShowDoneIndex"];
            if (showDoneIndex != null)
                int.TryParse(showDoneIndex.ToString(), out _showDoneIndex);

            var sortOrderIndex = _appSettings.ChecklistSettings[GroupKey + "::SortOrderIndex"];
            if (sortOrderIndex != null)
                int.TryParse(sortOrderIndex.ToString(), out _sortOrderIndex);

            // A single search with the loading dialog then applies both restored choices.
            await SearchCommand.ExecuteAsync(true);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // ProgressText is recomputed from the entries' current done flags each time the view
            // appears.
            ProgressChanged();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Makes the entry with the same Key the only active one in the group and asks the view to
        /// scroll to it; an unknown key just clears every active flag.
        /// </summary>
        public void ShowEntry(MapEntry entry)
        {
            foreach (var d in _allData.Where(e => e.IsActive))
                d.IsActive = false;
            var item = _allData.FirstOrDefault(d => d.Key == entry.Key);
            if (item != null)
            {
                item.IsActive = true;
                ScrollToMapEntry?.Invoke(this, item);
            }
        }

        /// <summary>
        /// Under the done-only or not-done-only filter, an entry whose done flag changed may now
        /// belong on the other side, so the list is rebuilt; with no done-filter only the counts
        /// change.
        /// </summary>
        public void ProgressChanged()
        {
            RaisePropertyChanged(nameof(ProgressText));
            if (ShowDoneIndex > 0)
                SearchCommand.ExecuteAsync(false);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs synchronously and returns a completed Task; the finally block hides the dialog even
        /// if filtering throws.
        /// </summary>
        Task OnSearchCommandExecute(bool showLoading)
        {
            try
            {
                // The dialog is shown only once the app has finished loading and the caller asked
                // for it.
                if (FormsApp.ApplicationLoaded && showLoading)
                    _progressDialog.Show();

                var itemType = typeof(MapEntry).Name;
                // Only non-empty filters are reported to analytics.
                if (!string.IsNullOrEmpty(Filter))
                    Analytics.TrackEvent("Search request", new Dictionary<string, string>() {
                        { "type", itemType },
                        { "filter", Filter },
                    });

                var allData = _allData.AsEnumerable();
                switch (ShowDoneIndex)
                {
                    case 1:
                        allData = allData.Where(e => !e.IsDone);
                        break;
                    case 2:
                        allData = allData.Where(e => e.IsDone);
                        break;
                    default:
                        break;
                }

                // The done-filter is applied first, then each entry's own DoesMatch test, then the
                // sort order, and the result is copied into a new array.
                Data = SortData(allData.Where(d => d.DoesMatch(Filter))).ToArray();
                return Task.CompletedTask;
            }
            finally
            {
                if (_progressDialog.IsShowing)
                    _progressDialog.Hide();
            }
        }

        async Task OnOpenGuideCommandExecute(MapEntry entry)
        {
            // Guides starting with "http" open in the system browser, tinted with the app's theme
            // colours; anything else is passed to the navigation service as a navigation path.
            if (entry.Guide.StartsWith("http"))
            {
                var options = new BrowserLaunchOptions()
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryDarkColor"],
                    PreferredControlColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultTextColor"]
                };
                await Browser.OpenAsync(entry.Guide, options);
            }
            else
            {
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(
                    entry.Guide);
            }
        }

        async Task OnNavigateToMapCommandExecute(MapEntry entry)
        {
            // After navigating, this polls every 250 ms until MapViewModel reports it is loaded.
            // It then waits another 250 ms before asking the active map view model to show and
            // select the entry.
            await _navigationService.Navigate<MapViewModel, string>(entry.Map);

            do
                await Task.Delay(250);
            while (!MapViewModel.IsLoaded);
            await Task.Delay(250);

            var mapViewModel = FormsApp.GetCurrentActiveViewModel<MapViewModel>();
            if (mapViewModel != null)
                await mapViewModel.ShowEntryAsync(entry, true, true);
        }

        void OnHideMapEntryCommandExecute()
        {
            ShowEntryPopup = false;
        }

        void OnResetSettingsCommandExecute()
        {
            // The fields are reset directly so that only the single search below runs, instead of
            // one search per property setter.
            _showDoneIndex = 0;
            _sortOrderIndex = 0;
            SearchCommand.ExecuteAsync(false);

            // Hiding the popup after the reset saves the zeroed choices; RaiseAllPropertiesChanged
            // then updates the bindings that the direct field writes skipped.
            HideSettingsCommand.Execute();
            RaiseAllPropertiesChanged();
        }

        void OnHideSettingsCommandExecute()
        {
            var settingsDict = _appSettings.ChecklistSettings;
            settingsDict[GroupKey + "::ShowDoneIndex"] = ShowDoneIndex;
            settingsDict[GroupKey + "::SortOrderIndex"] = SortOrderIndex;
            // The edited dictionary is assigned back through the property so the settings object
            // receives the new values; keys are prefixed with GroupKey so each tab keeps its own
            // choices.
            _appSettings.ChecklistSettings = settingsDict;

            ShowSettingsPopup = false;
        }

        IEnumerable<MapEntry> SortData(IEnumerable<MapEntry> data)
        {
            // A non-zero sort index reverses the filtered sequence, so both orders follow the
            // order of the entries given to Prepare.
            if (SortOrderIndex != 0)
                return data.Reverse();

            return data;
        }
        #endregion
    }
}
