/*
 * Shows one tab of collectable map entries as a list that can be filtered, sorted and grouped.
 * Prepare must run first: it stores the passed entries, builds the title, header, footer and icon
 * keys, and picks the selector used to group entries. Initialize then reloads this tab's saved
 * display settings and runs the first search. Each search filters the stored entries by done state
 * and text, may reverse their order, groups them and sorts the groups, then publishes both the
 * flat and the grouped arrays. Hiding the settings popup saves those settings under keys that
 * start with GroupKey, and other commands open a guide or jump to the entry on the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using Microsoft.AppCenter.Analytics;
using AlteTia.Core.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    // ReSharper disable once ClassTooBig
    public class CollectableGroupingViewModel
        : MvxViewModel<CollectableRootViewModel.CollectableDataModel>, ICollectableTabViewModel, ITitleTabViewModel
    {
        /// <summary>
        /// Holds the per-tab checklist settings; Initialize reads them and
        /// OnHideSettingsCommandExecute writes them back.
        /// </summary>
        private readonly IAppSettings _appSettings;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Created once in the constructor and reused by every search, so it is shown and hidden
        /// rather than rebuilt.
        /// </summary>
        private readonly IProgressDialog _progressDialog;

        /// <summary>
        /// Chosen in Prepare from the grouping key and used by GroupData as the GroupBy key
        /// selector.
        /// </summary>
        private Func<MapEntry, string> _groupFilter;
        /// <summary>
        /// Every entry passed in; searches only filter views of it, and ParentTitle, ProgressText
        /// and ShowEntry all read it directly.
        /// </summary>
        private MapEntry[] _allData;
        private string _titleKey;
        private string _groupingKey;
        private string _header;
        private string _footer;
        private string _sortBy;

        private string _filter;
        /// <summary>
        /// Starts true so entries are grouped unless a saved setting or the user turns it off.
        /// </summary>
        private bool _groupEntries = true;
        /// <summary>
        /// 0 shows all entries, 1 only entries not done, 2 only entries done; see the switch in
        /// OnSearchCommandExecute.
        /// </summary>
        private int _showDoneIndex;
        /// <summary>
        /// 0 keeps ascending or original order; any other value reverses or sorts descending.
        /// </summary>
        private int _sortOrderIndex;

        #region Properties

        private string _groupKey;
        /// <summary>
        /// The tab key from Prepare; it also prefixes the settings keys, such as
        /// "{GroupKey}::ShowDoneIndex".
        /// </summary>
        public string GroupKey
        {
            get => _groupKey;
            private set
            {
                if (string.Equals(_groupKey, value, StringComparison.Ordinal))
                {
                    return;
                }

                _groupKey = value;
                RaisePropertyChanged(() => GroupKey);
            }
        }

        public string Filter
        {
            get => _filter;
            set
            {
                // A non-empty filter starts no search here; only clearing it reruns the search
                // right away, so the full list comes back.
                if (_filter == value)
                {
                    return;
                }

                _filter = value;
                RaisePropertyChanged(() => Filter);

                if (string.IsNullOrEmpty(_filter))
                {
                    SearchCommand.Execute();
                }
            }
        }

        public string ParentTitle
        {
            get
            {
                // Percentage of done entries to two decimals; with 200 entries and 50 done, 100f /
                // 200 = 0.5, times 50 gives "25.00%".
                return
                    $"{AppResources.ResourceManager.GetString(_titleKey)} - {100f / _allData.Length * _allData.Count(d => d.IsDone):F2}%";
            }
        }

        public string TabTitle => AppResources.ResourceManager.GetString(_titleKey);

        public string ProgressText
        {
            get
            {
                // The digit count of the total pads both numbers to the same width: for 150
                // entries the format becomes "{0:D3} / {1:D3}", so 7 done shows as "007 / 150".
                var total = _allData.Length;
                var length = total.ToString().Length;
                return string.Format(
                    "{0:D" + length + "} / {1:D" + length + "}",
                    _allData.Count(d => d.IsDone),
                    total);
            }
        }

        private string _icon;
        public string Icon
        {
            get => _icon;
            private set
            {
                if (string.Equals(_icon, value, StringComparison.Ordinal))
                {
                    return;
                }

                _icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        private MapEntry _selectedEntry;
        public MapEntry SelectedEntry
        {
            get => _selectedEntry;
            set
            {
                if (Equals(_selectedEntry, value))
                {
                    return;
                }

                _selectedEntry = value;
                RaisePropertyChanged(() => SelectedEntry);
            }
        }

        private bool _showEntryPopup;
        public bool ShowEntryPopup
        {
            get => _showEntryPopup;
            set
            {
                if (_showEntryPopup == value)
                {
                    return;
                }

                _showEntryPopup = value;
                RaisePropertyChanged(() => ShowEntryPopup);
            }
        }

        private bool _showSettingsPopup;
        public bool ShowSettingsPopup
        {
            get => _showSettingsPopup;
            private set
            {
                if (_showSettingsPopup == value)
                {
                    return;
                }

                _showSettingsPopup = value;
                RaisePropertyChanged(() => ShowSettingsPopup);
            }
        }

        public int ShowDoneIndex
        {
            get => _showDoneIndex;
            set
            {
                if (_showDoneIndex == value)
                {
                    return;
                }

                _showDoneIndex = value;
                RaisePropertyChanged(() => ShowDoneIndex);
                // Changing which done state is shown reruns the search without the loading dialog.
                SearchCommand.ExecuteAsync(false);
            }
        }

        public int SortOrderIndex
        {
            get => _sortOrderIndex;
            set
            {
                if (_sortOrderIndex == value)
                {
                    return;
                }

                _sortOrderIndex = value;
                RaisePropertyChanged(() => SortOrderIndex);
                SearchCommand.ExecuteAsync(false);
            }
        }

        public bool GroupEntries
        {
            get => _groupEntries;
            set
            {
                if (_groupEntries == value)
                {
                    return;
                }

                _groupEntries = value;
                RaisePropertyChanged(() => GroupEntries);
            }
        }

        /// <summary>
        /// Null when no header key was passed, so bindings get null rather than a resource lookup
        /// on an empty key.
        /// </summary>
        public string Header => string.IsNullOrEmpty(_header)
            ? null
            : AppResources.ResourceManager.GetString(_header);

        public string Footer => string.IsNullOrEmpty(_footer)
            ? null
            : AppResources.ResourceManager.GetString(_footer);

        private MapEntry[] _ungroupedData;
        public MapEntry[] UngroupedData
        {
            get => _ungroupedData;
            private set
            {
                // Arrays compare by reference here, and each search builds a new array, so every
                // search raises the change.
                if (Equals(UngroupedData, value))
                {
                    return;
                }

                _ungroupedData = value;
                RaisePropertyChanged(() => UngroupedData);
            }
        }

        private MapEntryGroup[] _data;
        public MapEntryGroup[] Data
        {
            get => _data;
            private set
            {
                if (Equals(Data, value))
                {
                    return;
                }

                _data = value;
                RaisePropertyChanged(() => Data);
            }
        }

        #endregion

        #region Commands

        public MvxAsyncCommand<bool> SearchCommand { get; }
        public MvxAsyncCommand<MapEntry> OpenGuideCommand { get; }
        public MvxAsyncCommand<MapEntry> NavigateToMapCommand { get; }
        public MvxCommand HideMapEntryCommand { get; }

        private MvxCommand _showSettingsCommand;
        public MvxCommand ShowSettingsCommand
        {
            get => _showSettingsCommand;
            set
            {
                if (Equals(_showSettingsCommand, value))
                {
                    return;
                }

                _showSettingsCommand = value;
                RaisePropertyChanged(() => ShowSettingsCommand);
            }
        }

        private MvxCommand _resetSettingsCommand;
        public MvxCommand ResetSettingsCommand
        {
            get => _resetSettingsCommand;
            set
            {
                if (Equals(_resetSettingsCommand, value))
                {
                    return;
                }

                _resetSettingsCommand = value;
                RaisePropertyChanged(() => ResetSettingsCommand);
            }
        }

        private MvxCommand _hideSettingsCommand;
        public MvxCommand HideSettingsCommand
        {
            get => _hideSettingsCommand;
            set
            {
                if (Equals(_hideSettingsCommand, value))
                {
                    return;
                }

                _hideSettingsCommand = value;
                RaisePropertyChanged(() => HideSettingsCommand);
            }
        }

        #endregion

        /// <summary>
        /// Raised by ShowEntry with the matched entry so the view can scroll to it.
        /// </summary>
        public event ScrollToMapEntryHandler ScrollToMapEntry;

        public CollectableGroupingViewModel(
            IUserDialogs userDialogs,
            IAppSettings appSettings,
            IMvxNavigationService navigationService)
        {
            _appSettings = appSettings;
            _navigationService = navigationService;

            // Indeterminate and not shown on creation; OnSearchCommandExecute shows it only for
            // searches that ask for it.
            _progressDialog =
                userDialogs.Progress(
                    new ProgressDialogConfig
                    {
                        Title = AppResources.ProgressDialog_Loading,
                        IsDeterministic = false,
                        AutoShow = false,
                    });

            SearchCommand = new MvxAsyncCommand<bool>(OnSearchCommandExecute);
            OpenGuideCommand = new MvxAsyncCommand<MapEntry>(OnOpenGuideCommandExecute);
            NavigateToMapCommand = new MvxAsyncCommand<MapEntry>(OnNavigateToMapCommandExecute);

            HideMapEntryCommand = new MvxCommand(OnHideMapEntryCommandExecute);
            // Opening settings only shows the popup; saving happens when it is hidden.
            ShowSettingsCommand = new MvxCommand(() => ShowSettingsPopup = true);
            ResetSettingsCommand = new MvxCommand(OnResetSettingsCommandExecute);
            HideSettingsCommand = new MvxCommand(OnHideSettingsCommandExecute);
        }

        /// <summary>
        /// Must run before Initialize and before any property that reads _allData, because it fills
        /// the fields those members use.
        /// </summary>
        public override void Prepare(CollectableRootViewModel.CollectableDataModel parameter)
        {
            _allData = parameter.Data.ToArray();
            // Resource key for the tab title; a key of "X" gives "CollectablePage_X_Title".
            _titleKey = "CollectablePage_" + parameter.Key + "_Title";
            _groupingKey = parameter.GroupBy;
            _header = parameter.Header;
            _footer = parameter.Footer;
            _sortBy = parameter.SortBy;

            GroupKey = parameter.Key;
            // The grouping key is matched without regard to case; a null key falls to the default
            // branch and groups by map.
            switch (_groupingKey?.ToLower())
            {
                case "type":
                    _groupFilter = e => e.Type;
                    break;

                case "mode":
                    _groupFilter = e => e.Mode;
                    break;

                case "region":
                    // Region groups have no field on the entry, so each entry's region is worked
                    // out once here and stored in ExtraData.
                    var regions = Mvx.IoCProvider.Resolve<IRegionFilterDatabaseRepository>().GetAll().ToArray();
                    for (var i = 0; i < _allData.Length; i++)
                    {
                        var data = _allData[i];
                        // Takes the first region whose polygon contains the entry's longitude and
                        // latitude, so an entry inside several regions goes to whichever one comes
                        // first.
                        var key = regions.FirstOrDefault(r =>
                                new Mapsui.Geometries.Polygon(new Mapsui.Geometries.LinearRing(r.PolygonPoints))
                                    .Contains(new Mapsui.Geometries.Point(data.Longitude, data.Latitude)))
                            ?.Key;
                        // Entries with "hidden_" in their type, and entries that lie in no region,
                        // both go to the unknown group.
                        var value = data.Type.Contains("hidden_") || string.IsNullOrEmpty(key)
                            ? "DB_COMMON_UNKNOWN"
                            : "MapFilterEntry_region_filter_" + key;
                        data.ExtraData = value;
                    }

                    _groupFilter = e => e.ExtraData;
                    break;

                case "map_group":
                    _groupFilter = e => e.MapGroup;
                    break;

                default:
                    if (!string.IsNullOrEmpty(_groupingKey) && _groupingKey.StartsWith("property:"))
                    {
                        // "property:Name" groups by the value of the public property Name on each
                        // entry's runtime type, found by reflection; a missing property or a null
                        // value gives a null group key.
                        _groupFilter = e => e
                            .GetType()
                            .GetProperty(_groupingKey.Replace("property:", string.Empty))
                            ?.GetValue(e)
                            ?.ToString();
                    }
                    else
                    {
                        _groupFilter = e => e.Map;
                    }

                    break;
            }

            // Icon file name built from the tab key, for example "Tab_X.png" for key "X".
            Icon = "Tab_" + parameter.Key + ".png";
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Saved values are written to the backing fields, not the properties, so restoring
            // them starts no search; a value that does not parse sets the field to its default.
            if (_appSettings.ChecklistSettings[GroupKey + "::ShowDoneIndex"] is object showDoneIndexObject)
            {
                int.TryParse(showDoneIndexObject.ToString(), out _showDoneIndex);
            }

            if (_appSettings.ChecklistSettings[GroupKey + "::SortOrderIndex"] is object sortOrderIndexObject)
            {
                int.TryParse(sortOrderIndexObject.ToString(), out _sortOrderIndex);
            }

            if (_appSettings.ChecklistSettings[GroupKey + "::GroupEntries"] is object groupEntriesObject)
            {
                bool.TryParse(groupEntriesObject.ToString(), out _groupEntries);
            }

            // One search with the loading dialog, once all restored settings are in place.
            await SearchCommand.ExecuteAsync(true);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Done states may have changed elsewhere while the view was hidden, so progress is
            // refreshed whenever it appears.
            ProgressChanged();
        }

        public void ShowEntry(MapEntry entry)
        {
            // Clears every active flag first so that at most one entry is active afterwards.
            foreach (var e in _allData.Where(e => e.IsActive))
            {
                e.IsActive = false;
            }

            var foundEntry = _allData.FirstOrDefault(d => d.Key == entry.Key);
            // When no entry has the key, all entries are left inactive and no scroll event is
            // raised.
            if (foundEntry == null)
            {
                return;
            }

            foundEntry.IsActive = true;
            ScrollToMapEntry?.Invoke(this, foundEntry);
        }

        public void ProgressChanged()
        {
            RaisePropertyChanged(() => ProgressText);
            // The filtered list depends on done state only when ShowDoneIndex is 1 or 2; with 0
            // only the progress text needs updating.
            if (ShowDoneIndex <= 0)
            {
                return;
            }

            SearchCommand.ExecuteAsync(false);
        }

        /// <summary>
        /// The work runs synchronously and returns a completed task; the finally block hides the
        /// dialog even when filtering or grouping throws.
        /// </summary>
        private Task OnSearchCommandExecute(bool showLoading)
        {
            try
            {
                // Both must hold: the app must be loaded and the caller must ask for loading
                // feedback, as Initialize does.
                if (FormsApp.ApplicationLoaded & showLoading)
                {
                    _progressDialog.Show();
                }

                if (!string.IsNullOrEmpty(Filter))
                {
                    Analytics.TrackEvent("Search request",
                        new Dictionary<string, string>
                        {
                            {"type", nameof(MapEntry)},
                            {"filter", Filter},
                        });
                }

                // The done filter is applied before the text filter, and the sort order before
                // grouping.
                var data = _allData.AsEnumerable();

                switch (ShowDoneIndex)
                {
                    case 1:
                        data = data.Where(e => !e.IsDone);
                        break;

                    case 2:
                        data = data.Where(e => e.IsDone);
                        break;
                }

                // UngroupedData is stored first because grouping reads it, so the groups keep the
                // same entry order as the flat list.
                UngroupedData = SortUngroupedData(
                        data.Where(d => d.DoesMatch(Filter)))
                    .ToArray();

                Data = SortData(GroupData(UngroupedData)).ToArray();

                return Task.CompletedTask;
            }
            finally
            {
                if (_progressDialog.IsShowing)
                {
                    _progressDialog.Hide();
                }
            }
        }

        private async Task OnOpenGuideCommandExecute(MapEntry entry)
        {
            // The "http" prefix also matches "https" links, which open in the browser styled with
            // app colors; any other guide value is used as a navigation path.
            if (entry.Guide.StartsWith("http"))
            {
                await Browser.OpenAsync(entry.Guide,
                    new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        TitleMode = BrowserTitleMode.Show,
                        PreferredToolbarColor =
                            (Color) Application.Current.Resources["PrimaryDarkColor"],
                        PreferredControlColor =
                            (Color) Application.Current.Resources["DefaultTextColor"],
                    });
            }
            else
            {
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(entry.Guide);
            }
        }

        private async Task OnNavigateToMapCommandExecute(MapEntry entry)
        {
            // Navigation can return before the map page is ready, so the loop polls every 250 ms
            // until MapViewModel reports it has loaded.
            await _navigationService.Navigate<MapViewModel, string>(entry.Map);

            do
            {
                await Task.Delay(250);
            } while (!MapViewModel.IsLoaded);

            // A further 250 ms pause after loading, before the active map view model is asked to
            // show the entry.
            await Task.Delay(250);

            var mapViewModel = FormsApp.GetCurrentActiveViewModel<MapViewModel>();
            if (mapViewModel != null)
            {
                await mapViewModel.ShowEntryAsync(entry, true, true);
            }
        }

        private void OnHideMapEntryCommandExecute()
        {
            ShowEntryPopup = false;
        }

        /// <summary>
        /// Writing the backing fields avoids the two searches their setters would start, so one
        /// search runs with all reset values in place.
        /// </summary>
        private void OnResetSettingsCommandExecute()
        {
            _showDoneIndex = 0;
            _sortOrderIndex = 0;
            GroupEntries = true;

            SearchCommand.ExecuteAsync(false);

            // Hiding the popup also saves the reset values, and raising all properties refreshes
            // bindings for the fields set directly.
            HideSettingsCommand.Execute();
            this.RaiseAllPropertiesChanged();
        }

        private void OnHideSettingsCommandExecute()
        {
            // The settings object is read, changed and assigned back, so the new values pass
            // through the ChecklistSettings setter.
            var settings = _appSettings.ChecklistSettings;
            settings[GroupKey + "::ShowDoneIndex"] = ShowDoneIndex;
            settings[GroupKey + "::SortOrderIndex"] = SortOrderIndex;
            settings[GroupKey + "::GroupEntries"] = GroupEntries;
            _appSettings.ChecklistSettings = settings;

            ShowSettingsPopup = false;
        }

        /// <summary>
        /// Flat entries have no sort key, so a non-zero order just reverses their original order.
        /// </summary>
        private IEnumerable<MapEntry> SortUngroupedData(IEnumerable<MapEntry> data) =>
            SortOrderIndex == 0 ? data : data.Reverse();

        /// <summary>
        /// A known sort key orders the groups by that group field, either ascending or descending.
        /// Otherwise groups keep the order in which their keys first appear, reversed when the
        /// order index is not zero.
        /// </summary>
        private IEnumerable<MapEntryGroup> SortData(IEnumerable<MapEntryGroup> data)
        {
            if (!string.IsNullOrEmpty(_sortBy))
            {
                switch (_sortBy.ToLower().Trim())
                {
                    case "title":
                        return SortOrderIndex == 0 ? data.OrderBy(d => d.Title) : data.OrderByDescending(d => d.Title);

                    case "map":
                        return SortOrderIndex == 0 ? data.OrderBy(d => d.Map) : data.OrderByDescending(d => d.Map);

                    case "map_group":
                        return SortOrderIndex == 0
                            ? data.OrderBy(d => d.MapGroup)
                            : data.OrderByDescending(d => d.MapGroup);
                    case "type":
                        return SortOrderIndex == 0 ? data.OrderBy(d => d.Type) : data.OrderByDescending(d => d.Type);
                }
            }

            return SortOrderIndex == 0 ? data : data.Reverse();
        }

        /// <summary>
        /// Runs lazily and makes one group per distinct key from _groupFilter, in order of first
        /// appearance. Each group is tagged with the grouping key and holds its entries in input
        /// order.
        /// </summary>
        private IEnumerable<MapEntryGroup> GroupData(IEnumerable<MapEntry> data)
        {
            foreach (var groupedData in data.GroupBy(_groupFilter))
            {
                var group = new MapEntryGroup(_groupingKey);
                foreach (var entry in groupedData)
                {
                    group.Add(entry);
                }

                yield return group;
            }
        }
    }
}
