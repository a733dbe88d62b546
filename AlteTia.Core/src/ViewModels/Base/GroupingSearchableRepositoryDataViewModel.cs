/*
 * Keeps a searchable, groupable list view model over data loaded from a database repository, with
 * its view settings stored in the app settings. Initialize restores the group visibility filter,
 * the sort direction and the grouping flag from ChecklistSettings, then starts the repository
 * load. When the load finishes, AllData is set, the DataLoaded hook runs and the first search
 * follows, and until then every search returns early. Each search filters, orders and groups the
 * data through the abstract hooks, merges the groups into ShowGroupFilter and drops hidden ones.
 * Closing the settings popup persists the settings and searches again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;

namespace AlteTia.Core.ViewModels.Base
{
    /// <summary>
    ///     Base class of all checkboxes that store the data in repositories
    /// </summary>
    public abstract class GroupingSearchableRepositoryDataViewModel<TGroup, TData>
        : MvxViewModel
        where TGroup : ObservableCollection<TData>, IGroupHeader
        where TData : ISearchable
    {
        /// <summary>
        /// Source of AllData. It is read once per Initialize call through GetAllAsync.
        /// </summary>
        private readonly IDatabaseRepository<TData> _databaseRepository;

        /// <summary>
        /// Backing field for SortOrderIndex. A value of 0 keeps the hook order and any other value
        /// reverses it. Initialize writes it through TryParse, which raises no notification.
        /// </summary>
        private int _sortOrderIndex;

        /// <summary>
        ///     All loaded data
        /// </summary>
        protected TData[] AllData { get; private set; }

        /// <summary>
        ///     The current filter entered by the user
        /// </summary>
        protected string filter;

        /// <summary>
        ///     Progress dialog used for search
        /// </summary>
        protected IProgressDialog progressDialog;

        /// <summary>
        /// Holds ChecklistSettings, where each key is checklistSettingsPrefix followed by a suffix
        /// such as "::GroupEntries".
        /// </summary>
        protected IAppSettings appSettings;

        /// <summary>
        ///     The search and group filter
        /// </summary>
        public string Filter
        {
            get => filter;
            set
            {
                // The ordinal comparison makes a repeated assignment of the same text a no-op,
                // with no notification and no search.
                if (string.Equals(filter, value, StringComparison.Ordinal))
                    return;

                filter = value;
                RaisePropertyChanged(() => Filter);

                // Only a cleared filter searches immediately, which restores the full list. Other
                // text waits for SearchCommand.
                if (string.IsNullOrEmpty(filter))
                    SearchCommand.Execute();
            }
        }

        private bool showSettingsPopup;

        public bool ShowSettingsPopup
        {
            get => showSettingsPopup;
            private set
            {
                if (showSettingsPopup == value)
                    return;

                showSettingsPopup = value;
                RaisePropertyChanged(() => ShowSettingsPopup);
            }
        }
        
        /// <summary>
        /// Setting the index does not search. The next SearchCommand, such as the one run on
        /// closing the settings popup, applies it.
        /// </summary>
        public int SortOrderIndex
        {
            get => _sortOrderIndex;
            set
            {
                if (_sortOrderIndex == value)
                    return;

                _sortOrderIndex = value;
                RaisePropertyChanged(() => SortOrderIndex);
            }
        }


        /// <summary>
        /// True unless Initialize restores another value. A stored value that bool.TryParse rejects
        /// sets it to false.
        /// </summary>
        protected bool groupEntries = true;

        public bool GroupEntries
        {
            get => groupEntries;
            set
            {
                if (groupEntries == value)
                    return;

                groupEntries = value;
                RaisePropertyChanged(() => GroupEntries);
            }
        }

        private GroupFilterEntry[] showGroupFilter;

        /// <summary>
        ///     The groupable headers to be used for filtering
        /// </summary>
        public GroupFilterEntry[] ShowGroupFilter
        {
            get => showGroupFilter;
            private set
            {
                // Arrays are compared by reference, so each search's new array notifies even when
                // nothing changed.
                if (Equals(ShowGroupFilter, value))
                    return;

                showGroupFilter = value;
                RaisePropertyChanged(() => ShowGroupFilter);
            }
        }


        private TData[] ungroupedData;

        /// <summary>
        ///     Ungrouped, but filtered course data
        /// </summary>
        public TData[] UngroupedData
        {
            get => ungroupedData;
            private set
            {
                if (Equals(UngroupedData, value))
                    return;

                ungroupedData = value;
                RaisePropertyChanged(() => UngroupedData);
            }
        }

        private TGroup[] data;

        /// <summary>
        ///     Grouped, and filtered course data
        /// </summary>
        public TGroup[] Data
        {
            get => data;
            protected set
            {
                if (Equals(Data, value))
                    return;

                data = value;
                RaisePropertyChanged(() => Data);
            }
        }


        /// <summary>
        ///     Command to be executed when the user is searching
        /// </summary>
        public MvxCommand SearchCommand { get; }

        /// <summary>
        ///     Command used to show the settings of the view
        /// </summary>
        public MvxCommand ShowSettingsCommand { get; }

        /// <summary>
        ///     Command to reset all view settings
        /// </summary>
        public MvxCommand ResetSettingsCommand { get; }

        /// <summary>
        ///     Command to hide the settings
        /// </summary>
        public MvxCommand HideSettingsCommand { get; }

        /// <summary>
        /// GenerateProgressDialog may do nothing while the application is still loading, in which
        /// case the first search creates the dialog.
        /// </summary>
        protected GroupingSearchableRepositoryDataViewModel(IAppSettings settings, IDatabaseRepository<TData> databaseRepository)
        {
            _databaseRepository = databaseRepository;

            appSettings = settings;

            GenerateProgressDialog();
			
            // An empty array lets a search merge groups even when no filter was ever stored.
            ShowGroupFilter = new GroupFilterEntry[0];
            SearchCommand = new MvxCommand(OnSearchCommandExecute);
            ShowSettingsCommand = new MvxCommand(() => ShowSettingsPopup = true);
            ResetSettingsCommand = new MvxCommand(OnResetSettingsCommandExecute);
            HideSettingsCommand = new MvxCommand(OnHideSettingsCommandExecute);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // A setting is read only if present and non-null. The group filter is JSON, and the
            // next search reassigns each entry's Header for groups still present.
            if (appSettings.ChecklistSettings[checklistSettingsPrefix + "::ShowGroupFilter"] is object
                showGroupFilterSetting)
                ShowGroupFilter = JsonConvert.DeserializeObject<GroupFilterEntry[]>(showGroupFilterSetting.ToString());

            // Parsing goes straight into the backing field. On failure the field is 0, the
            // unreversed order.
            if (appSettings.ChecklistSettings[checklistSettingsPrefix + "::SortOrderIndex"] is object
                sortingOrderIndexSetting)
                int.TryParse(sortingOrderIndexSetting.ToString(), out _sortOrderIndex);

            if (appSettings.ChecklistSettings[checklistSettingsPrefix + "::GroupEntries"] is object
                groupEntriesSetting)
                bool.TryParse(groupEntriesSetting.ToString(), out groupEntries);

            // Subclass settings are restored after the base ones and before the data load begins.
            LoadAdditionalChecklistSettings(appSettings.ChecklistSettings);

            // The load is not awaited, so Initialize returns before AllData is set, and the
            // continuation may run off the UI thread. The outer task completes at the first await
            // in the lambda, so a failure is reported inside it.
            _databaseRepository.GetAllAsync().ContinueWith(async data =>
            {
                try
                {
                    // Awaiting the finished task rethrows a load failure, so it reaches the catch
                    // below. Before this line AllData is null and searches return early.
                    AllData = (await data).ToArray();

                    // Subclasses see the loaded data before the first search. If this hook throws,
                    // no search runs and the error is reported instead.
                    await DataLoaded();

                    // The first search over the loaded data fills UngroupedData, Data and
                    // ShowGroupFilter.
                    SearchCommand.Execute();
                }
                catch (Exception ex)
                {
                    // The error is sent to App Center crash tracking and shown to the user in an
                    // alert. The lists keep their previous values.
                    Crashes.TrackError(ex);
                    Mvx.IoCProvider.Resolve<IUserDialogs>().Alert(ex.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                }
            });
        }
        
        /// <summary>
        /// Hook run after AllData is set and before the first search. The default completes
        /// immediately.
        /// </summary>
        protected virtual Task DataLoaded() => Task.CompletedTask;

        protected virtual void OnSearchCommandExecute()
        {
            try
            {
                // A search started before the repository load has finished stops here. The finally
                // block finds no dialog showing.
                if (AllData == null) return;

                if (progressDialog == null) GenerateProgressDialog();

                // The dialog is shown only after the application has loaded, because it is created
                // no earlier.
                if (FormsApp.ApplicationLoaded) progressDialog?.Show();

                if (!string.IsNullOrEmpty(Filter))
                {
                    Analytics.TrackEvent("Search request", new Dictionary<string, string>
                    {
                        {"type", typeof(TData).Name}, {"filter", Filter}
                    });
                }

                // Example: with the hook ordering A, B, C and SortOrderIndex 2, the flat list
                // becomes C, B, A. Only items whose DoesMatch accepts Filter after prefiltering
                // are kept.
                var preFilteredData = PrefilterAllData(AllData);
                var tmpUngroupedData = (
                    SortOrderIndex != 0
                        ? OrderUngroupData(preFilteredData.Where(d => d.DoesMatch(Filter))).Reverse()
                        : OrderUngroupData(preFilteredData.Where(d => d.DoesMatch(Filter)))
                ).ToList();

                // Groups are built from the filtered, ordered items and reversed under the same
                // rule as the flat list.
                var tmpGroups = (
                    SortOrderIndex != 0
                        ? OrderGroupData(GroupData(tmpUngroupedData)).Reverse()
                        : OrderGroupData(GroupData(tmpUngroupedData))
                ).ToList();

                // Saved entries stay in the copy even when their group is absent from this search,
                // so each visibility choice survives filter changes.
                var tmpFilter = ShowGroupFilter.ToList();

                foreach (var grpData in tmpGroups)
                {
                    var filterEntry = tmpFilter.FirstOrDefault(f => f.Key == grpData.HeaderKey);

                    // An existing entry keeps its Value, and only its Header is replaced with the
                    // current group.
                    if (filterEntry != null)
                    {
                        filterEntry.Header = grpData;
                        continue;
                    }

                    // New groups start visible.
                    tmpFilter.Add(new GroupFilterEntry
                    {
                        Key = grpData.HeaderKey,
                        Value = true,
                        Header = grpData
                    });
                }

                // Example: with group X (k1, k2) hidden and group Y (k3) visible, k1 and k2 leave
                // UngroupedData and only Y remains in Data.
                var entriesToRemove = new List<string>();

                foreach (var grpToRemove in tmpGroups
                    .Where(g => tmpFilter.FirstOrDefault(f => f.Key == g.HeaderKey)?.Value == false))
                    entriesToRemove.AddRange(grpToRemove.Select(x => x.Key));

                // Matching by Key also removes any visible item whose key equals one in a hidden
                // group.
                tmpUngroupedData.RemoveAll(d => entriesToRemove.Contains(d.Key));
                tmpGroups.RemoveAll(g => tmpFilter.FirstOrDefault(f => f.Key == g.HeaderKey)?.Value == false);

                // The results are assigned only at the end, so bindings never see a partly
                // filtered state.
                ShowGroupFilter = tmpFilter.ToArray();
                UngroupedData = tmpUngroupedData.ToArray();
                Data = tmpGroups.ToArray();
            }
            finally
            {
                // Hides the dialog on every exit path, including exceptions thrown by the hooks.
                if (progressDialog?.IsShowing ?? false) progressDialog?.Hide();
            }
        }

		/// <summary>
		///     Create the progress dialog
        ///     Only needs to be called if the app is loaded
		/// </summary>
		protected void GenerateProgressDialog()
		{
            // Creates the dialog once, and only when the application has loaded and
            // shouldGenerateProgressDialog is true.
            if(FormsApp.ApplicationLoaded && progressDialog == null && shouldGenerateProgressDialog)
            {
                var userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                progressDialog = userDialogs.Progress(new ProgressDialogConfig
                {
                    Title = AppResources.ProgressDialog_Loading, IsDeterministic = false, AutoShow = false
                });
            }       
		}

        /// <summary>
        /// The default prefix is the TData type name, so view models over the same TData share
        /// settings unless one overrides it.
        /// </summary>
        protected virtual string checklistSettingsPrefix => typeof(TData).Name;

        protected virtual bool shouldGenerateProgressDialog => true;

        /// <summary>
        /// The defaults are applied first, then searched, then persisted by HideSettingsCommand,
        /// which searches a second time.
        /// </summary>
        private void OnResetSettingsCommandExecute()
        {
            ResetAdditionalChecklistSettings();

            ShowGroupFilter = new GroupFilterEntry[0];
            SortOrderIndex = 0;
            GroupEntries = true;
            
            SearchCommand.Execute();
            HideSettingsCommand.Execute();

            // Re-notifies every property, so bindings also refresh any subclass state cleared by
            // ResetAdditionalChecklistSettings.
            RaiseAllPropertiesChanged();
        }

        private void OnHideSettingsCommandExecute()
        {
            var tmpSettings = appSettings.ChecklistSettings;

            // Subclass values are written first, so base keys with the same name replace them.
            StoreAdditionalChecklistSettings(tmpSettings);
            tmpSettings[checklistSettingsPrefix + "::SortOrderIndex"] = SortOrderIndex;
            tmpSettings[checklistSettingsPrefix + "::GroupEntries"] = GroupEntries;
            tmpSettings[checklistSettingsPrefix + "::ShowGroupFilter"] = JsonConvert.SerializeObject(ShowGroupFilter);

            // The dictionary is assigned back so the property setter receives the updated values.
            appSettings.ChecklistSettings = tmpSettings;

            ShowSettingsPopup = false;

            // Applies the changed sort direction and group visibility.
            SearchCommand.Execute();
        }

        /// <summary>
        /// Each group's HeaderKey is the key looked up in ShowGroupFilter.
        /// </summary>
        protected abstract IEnumerable<TGroup> GroupData(IEnumerable<TData> data);
        
        /// <summary>
        /// Orders matching items. A non-zero SortOrderIndex reverses the result, and OrderGroupData
        /// is treated the same way.
        /// </summary>
        protected abstract IOrderedEnumerable<TData> OrderUngroupData(IEnumerable<TData> data);
        
        protected abstract IOrderedEnumerable<TGroup> OrderGroupData(IEnumerable<TGroup> group);
        
        /// <summary>
        /// Runs before the text filter. By default every loaded item passes.
        /// </summary>
        protected virtual IEnumerable<TData> PrefilterAllData(TData[] data) => data;
        
        /// <summary>
        /// Called from Initialize after the base settings are read and before the repository load
        /// starts.
        /// </summary>
        protected virtual void LoadAdditionalChecklistSettings(SafeDictionary<string, object> settings)
        {
            
        }


        protected virtual void ResetAdditionalChecklistSettings()
        {
        }

        protected virtual void StoreAdditionalChecklistSettings(SafeDictionary<string, object> settings)
        {
        }
    }
}
