/*
 * Keeps a searchable, grouped list of repository items and the user's list settings, which are
 * saved and restored under keys that start with checklistSettingsPrefix. Prepare takes the
 * starting filter. Initialize restores the saved settings, then loads every item in the
 * background. Once the load has finished, DataLoaded runs, followed by the first search. Each
 * search filters and orders the items, groups them through the subclass hooks, and hides the items
 * of groups the user has switched off. It then publishes UngroupedData, Data and ShowGroupFilter.
 * Hiding the settings popup saves the current settings and runs the search again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;

namespace AlteTia.Core.ViewModels.Base
{
    /// <summary>
    /// TGroup is an observable collection of TData that also has a header key. That key is how
    /// groups are matched to the saved ShowGroupFilter entries.
    /// </summary>
    public abstract class GroupingSearchableRepositoryDataWithFilterViewModel<TGroup, TData>
        : MvvmCross.ViewModels.MvxViewModel<string>
        where TGroup : System.Collections.ObjectModel.ObservableCollection<TData>, IGroupHeader
        where TData : ISearchable
    {
        /// <summary>
        /// Prepare writes this field directly, so the starting filter raises no change
        /// notification.
        /// </summary>
        protected string filter;
        protected IProgressDialog progressDialog;
        protected IAppSettings appSettings;
        /// <summary>
        /// Starts as true. Initialize may overwrite it with the saved value.
        /// </summary>
        protected bool groupEntries = true;

        private readonly IDatabaseRepository<TData> _databaseRepository;

        private bool _showSettingsPopup;
        private int _sortOrderIndex;
        private GroupFilterEntry[] _showGroupFilter;
        private TData[] _ungroupedData;
        private TGroup[] _data;

        /// <summary>
        /// The search calls OrderUngroupData on the matching items first. It then calls GroupData
        /// on that already ordered list and finally OrderGroupData on the groups.
        /// </summary>
        protected abstract IEnumerable<TGroup> GroupData(IEnumerable<TData> data);
        protected abstract IOrderedEnumerable<TData> OrderUngroupData(IEnumerable<TData> data);
        protected abstract IOrderedEnumerable<TGroup> OrderGroupData(IEnumerable<TGroup> group);

        /// <summary>
        /// Stays null until the repository load finishes, and until then every search returns at
        /// once.
        /// </summary>
        protected TData[] AllData { get; private set; }

        public string Filter
        {
            get => filter;
            set
            {
                if (string.Equals(filter, value, System.StringComparison.Ordinal)) return;

                filter = value;

                RaisePropertyChanged(nameof(Filter));

                // Setting a non-empty filter only updates the text, and SearchCommand must run to
                // apply it. Clearing the filter searches straight away, so the full list comes
                // back.
                if (string.IsNullOrEmpty(filter))
                    SearchCommand.Execute();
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
        public int SortOrderIndex
        {
            get => _sortOrderIndex;
            set
            {
                if (_sortOrderIndex == value)
                    return;

                _sortOrderIndex = value;

                RaisePropertyChanged(nameof(SortOrderIndex));
            }
        }
        public bool GroupEntries
        {
            get => groupEntries;
            set
            {
                if (groupEntries == value) return;

                groupEntries = value;

                RaisePropertyChanged(nameof(GroupEntries));
            }
        }
        public GroupFilterEntry[] ShowGroupFilter
        {
            get => _showGroupFilter;
            private set
            {
                // For arrays, Equals compares references. Every newly built array therefore raises
                // a change, even when its contents are equal.
                if (Equals(ShowGroupFilter, value))
                    return;

                _showGroupFilter = value;

                RaisePropertyChanged(nameof(ShowGroupFilter));
            }
        }
        public TData[] UngroupedData
        {
            get => _ungroupedData;
            private set
            {
                if (Equals(UngroupedData, value)) return;

                _ungroupedData = value;

                RaisePropertyChanged(nameof(UngroupedData));
            }
        }
        public TGroup[] Data
        {
            get => _data;
            protected set
            {
                if (Equals(Data, value)) return;

                _data = value;

                RaisePropertyChanged(nameof(Data));
            }
        }

        public MvxCommand SearchCommand { get; }
        public MvxCommand ShowSettingsCommand { get; }
        public MvxCommand ResetSettingsCommand { get; }
        public MvxCommand HideSettingsCommand { get; }

        protected virtual string checklistSettingsPrefix => typeof(TData).Name;
        protected virtual bool shouldGenerateProgressDialog => true;

        protected GroupingSearchableRepositoryDataWithFilterViewModel(IAppSettings settings,
            IDatabaseRepository<TData> databaseRepository)
        {
            _databaseRepository = databaseRepository;

            appSettings = settings;

            GenerateProgressDialog();

            ShowGroupFilter = new GroupFilterEntry[0];

            SearchCommand = new MvxCommand(OnSearchCommandExecute);
            ShowSettingsCommand = new MvxCommand(() => ShowSettingsPopup = true);
            ResetSettingsCommand = new MvxCommand(OnResetSettingsCommandExecute);
            HideSettingsCommand = new MvxCommand(OnHideSettingsCommandExecute);
        }

        /// <summary>
        /// Runs before Initialize. The text it stores is used by the first search after the load.
        /// </summary>
        public override void Prepare(string parameter) => filter = parameter;

        public override async System.Threading.Tasks.Task Initialize()
        {
            await base.Initialize();

            // A saved value is applied only when it is not null.
            if (appSettings.ChecklistSettings[$"{checklistSettingsPrefix}::ShowGroupFilter"] is var rawGroupFilter
                && rawGroupFilter != null)
                ShowGroupFilter = JsonConvert.DeserializeObject<GroupFilterEntry[]>(rawGroupFilter.ToString());

            // When parsing fails, TryParse writes 0 into the field. Writing into the field also
            // skips the setter, so no change notification is raised.
            if (appSettings.ChecklistSettings[$"{checklistSettingsPrefix}::SortOrderIndex"] is var rawSortOrder
                && rawSortOrder != null)
                _ = int.TryParse(rawSortOrder.ToString(), out _sortOrderIndex);

            // When parsing fails, bool.TryParse writes false. An unreadable saved value therefore
            // turns grouping off rather than leaving the default of true.
            if (appSettings.ChecklistSettings[$"{checklistSettingsPrefix}::GroupEntries"] is var rawGroupEntries
                && rawGroupEntries != null)
                _ = bool.TryParse(rawGroupEntries.ToString(), out groupEntries);

            LoadAdditionalChecklistSettings(appSettings.ChecklistSettings);

            // The load runs as a continuation that is not awaited, so Initialize returns before
            // the data arrives. Any failure in loading, DataLoaded or the first search is reported
            // to Crashes and shown as an alert instead of being thrown.
            _databaseRepository.GetAllAsync().ContinueWith(async x =>
            {
                try
                {
                    AllData = (await x).ToArray();

                    await DataLoaded();

                    SearchCommand.Execute();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Mvx.IoCProvider.Resolve<IUserDialogs>().Alert(ex.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                }
            });
        }

        protected virtual System.Threading.Tasks.Task DataLoaded() => System.Threading.Tasks.Task.CompletedTask;

        protected virtual void OnSearchCommandExecute()
        {
            try
            {
                // Returning here still runs the finally block, which finds no dialog showing.
                if (AllData == null)
                    return;

                // The constructor may run before the app has loaded, so creating the dialog is
                // tried again here.
                if (progressDialog == null)
                    GenerateProgressDialog();

                if (FormsApp.ApplicationLoaded)
                    progressDialog?.Show();

                if (!string.IsNullOrEmpty(Filter))
                    Analytics.TrackEvent("Search request", new Dictionary<string, string>
                    {
                        {"type", typeof(TData).Name},
                        {"filter", Filter}
                    });

                var prefiltered = PrefilterAllData(AllData);

                // Any non-zero SortOrderIndex reverses the order. For example, if the order is A,
                // B, C, an index of 0 gives A, B, C, and an index of 1 or 2 gives C, B, A.
                var ungrouped = SortOrderIndex == 0
                    ? OrderUngroupData(prefiltered.Where(d => d.DoesMatch(Filter))).ToList()
                    : OrderUngroupData(prefiltered.Where(d => d.DoesMatch(Filter))).Reverse().ToList();

                var grouped = SortOrderIndex == 0
                    ? OrderGroupData(GroupData(ungrouped)).ToList()
                    : OrderGroupData(GroupData(ungrouped)).Reverse().ToList();

                // Merges the saved entries with the groups of this search. An entry whose key
                // matches a group gets that group as its Header. A group with no entry gets a new
                // entry with Value true, so it is shown by default. Entries whose groups do not
                // appear in this search are kept.
                var availableGroups = ShowGroupFilter.ToList();
                foreach (var grpData in grouped)
                {
                    var inList =
                        availableGroups.FirstOrDefault(f => f.Key == grpData.HeaderKey);
                    if (inList != null)
                        inList.Header = grpData;
                    else
                        availableGroups.Add(new GroupFilterEntry
                        {
                            Key = grpData.HeaderKey,
                            Value = true,
                            Header = grpData
                        });
                }

                // Collects the keys of every item in a group whose entry has Value false, so those
                // items can also be removed from the ungrouped list. Any ungrouped item that
                // shares one of those keys is removed too.
                var entriesToRemove = new List<string>();
                foreach (var grp in grouped.Where(g =>
                    availableGroups.FirstOrDefault(f => f.Key == g.HeaderKey)?.Value == false))
                    entriesToRemove.AddRange(grp.Select(x => x.Key));

                ungrouped.RemoveAll(d => entriesToRemove.Contains(d.Key));
                grouped.RemoveAll(g =>
                    availableGroups.FirstOrDefault(f => f.Key == g.HeaderKey)?.Value == false);

                ShowGroupFilter = availableGroups.ToArray();
                UngroupedData = ungrouped.ToArray();
                Data = grouped.ToArray();
            }
            finally
            {
                if (progressDialog?.IsShowing ?? false)
                    progressDialog?.Hide();
            }
        }

        protected void GenerateProgressDialog()
        {
            // Creates the dialog only once, only after the app has loaded, and only when the
            // subclass allows it.
            if (!FormsApp.ApplicationLoaded || progressDialog != null || !shouldGenerateProgressDialog)
                return;

            progressDialog = Mvx.IoCProvider.Resolve<IUserDialogs>().Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });
        }

        private void OnResetSettingsCommandExecute()
        {
            ResetAdditionalChecklistSettings();

            ShowGroupFilter = new GroupFilterEntry[0];

            SortOrderIndex = 0;
            GroupEntries = true;

            // Searches with the reset values. HideSettingsCommand then saves those values and
            // searches a second time.
            SearchCommand.Execute();

            HideSettingsCommand.Execute();

            this.RaiseAllPropertiesChanged();
        }
        private void OnHideSettingsCommandExecute()
        {
            var adjustedSettings = appSettings.ChecklistSettings;
            StoreAdditionalChecklistSettings(adjustedSettings);

            // Saves the three base settings under prefixed keys after the subclass has stored its
            // own. ShowGroupFilter is saved as JSON, and Initialize reads it back.
            adjustedSettings[$"{checklistSettingsPrefix}::SortOrderIndex"] = SortOrderIndex;
            adjustedSettings[$"{checklistSettingsPrefix}::GroupEntries"] = GroupEntries;
            adjustedSettings[$"{checklistSettingsPrefix}::ShowGroupFilter"] = JsonConvert.SerializeObject(ShowGroupFilter);

            // Writes the dictionary back through the setter, not only through the in-place changes
            // above.
            appSettings.ChecklistSettings = adjustedSettings;

            ShowSettingsPopup = false;

            SearchCommand.Execute();
        }

        /// <summary>
        /// Runs before text matching, so items removed here never reach the ordering or grouping
        /// hooks.
        /// </summary>
        protected virtual IEnumerable<TData> PrefilterAllData(TData[] data) => data;

        protected virtual void LoadAdditionalChecklistSettings(SafeDictionary<string, object> settings) { }
        protected virtual void ResetAdditionalChecklistSettings() { }
        protected virtual void StoreAdditionalChecklistSettings(SafeDictionary<string, object> settings) { }
    }
}
