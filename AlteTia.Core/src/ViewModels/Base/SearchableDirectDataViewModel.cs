/*
 * Searches and sorts a flat array of items that the view model receives through navigation instead
 * of loading from a repository. Prepare stores the array. Initialize restores the saved sort order
 * and group filter, lets the subclass load its own settings, and then searches at once. Each
 * search filters and orders the items and publishes them as Data. Hiding the settings popup saves
 * the settings and searches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;

namespace AlteTia.Core.ViewModels.Base
{
    public abstract class SearchableDirectDataViewModel<TData>
        : MvvmCross.ViewModels.MvxViewModel<TData[]> where TData : ISearchable
    {
        /// <summary>
        /// Nothing in this class sets this field except the Filter setter, so the first search runs
        /// with a null filter.
        /// </summary>
        protected string filter;
        protected IProgressDialog progressDialog;
        protected IAppSettings appSettings;

        private bool _showSettingsPopup;
        private int _sortOrderIndex;
        private GroupFilterEntry[] _showGroupFilter;
        private TData[] _data;

        /// <summary>
        /// Comes only from the navigation parameter. If that parameter is null, every search
        /// returns at once.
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

                // Non-empty text is applied only when SearchCommand runs. Clearing the text
                // searches straight away.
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
        public GroupFilterEntry[] ShowGroupFilter
        {
            get => _showGroupFilter;
            private set
            {
                if (Equals(ShowGroupFilter, value))
                    return;

                _showGroupFilter = value;

                RaisePropertyChanged(nameof(ShowGroupFilter));
            }
        }
        public TData[] Data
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

        protected SearchableDirectDataViewModel(IAppSettings settings)
        {
            appSettings = settings;

            GenerateProgressDialog();

            ShowGroupFilter = new GroupFilterEntry[0];

            SearchCommand = new MvxCommand(OnSearchCommandExecute);
            ShowSettingsCommand = new MvxCommand(() => ShowSettingsPopup = true);
            ResetSettingsCommand = new MvxCommand(OnResetSettingsCommandExecute);
            HideSettingsCommand = new MvxCommand(OnHideSettingsCommandExecute);
        }

        /// <summary>
        /// Runs before Initialize, so the data is already there for the search at the end of
        /// Initialize.
        /// </summary>
        public override void Prepare(TData[] data) => AllData = data;

        public override async System.Threading.Tasks.Task Initialize()
        {
            await base.Initialize();

            if (appSettings.ChecklistSettings[$"{checklistSettingsPrefix}::ShowGroupFilter"] is var rawGroupFilter
                && rawGroupFilter != null)
                ShowGroupFilter = JsonConvert.DeserializeObject<GroupFilterEntry[]>(rawGroupFilter.ToString());

            // When parsing fails, TryParse writes 0 into the field. Writing into the field also
            // skips the setter, so no change notification is raised.
            if (appSettings.ChecklistSettings[$"{checklistSettingsPrefix}::SortOrderIndex"] is var rawSortOrder
                && rawSortOrder != null)
                _ = int.TryParse(rawSortOrder.ToString(), out _sortOrderIndex);

            LoadAdditionalChecklistSettings(appSettings.ChecklistSettings);

            // Runs synchronously, so Data is filled by the time Initialize completes.
            SearchCommand.Execute();
        }

        /// <summary>
        /// The default uses a constant key, and OrderBy keeps equal keys in their input order, so
        /// the items stay in array order. Returning IOrderedEnumerable lets overrides chain further
        /// sort keys.
        /// </summary>
        protected virtual IOrderedEnumerable<TData> OrderData(IEnumerable<TData> data) => data.OrderBy(d => 1);

        protected virtual void OnSearchCommandExecute()
        {
            try
            {
                if (AllData == null)
                    return;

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

                // Any non-zero SortOrderIndex reverses the result. With the default OrderData, an
                // index of 1 turns A, B, C into C, B, A.
                var toReturn = SortOrderIndex == 0
                    ? OrderData(prefiltered.Where(d => d.DoesMatch(Filter))).ToArray()
                    : OrderData(prefiltered.Where(d => d.DoesMatch(Filter))).Reverse().ToArray();

                Data = toReturn;
            }
            finally
            {
                if (progressDialog?.IsShowing ?? false)
                    progressDialog?.Hide();
            }
        }

        protected void GenerateProgressDialog()
        {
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

            // Clears the group filter and resets the sort order. HideSettingsCommand then saves
            // these values and searches again, after the search that runs first.
            ShowGroupFilter = new GroupFilterEntry[0];

            SortOrderIndex = 0;

            SearchCommand.Execute();

            HideSettingsCommand.Execute();

            this.RaiseAllPropertiesChanged();
        }
        private void OnHideSettingsCommandExecute()
        {
            var adjustedSettings = appSettings.ChecklistSettings;
            StoreAdditionalChecklistSettings(adjustedSettings);

            // Saved under prefixed keys after the subclass has stored its own settings.
            // ShowGroupFilter is saved as JSON, and Initialize reads it back.
            adjustedSettings[$"{checklistSettingsPrefix}::SortOrderIndex"] = SortOrderIndex;
            adjustedSettings[$"{checklistSettingsPrefix}::ShowGroupFilter"] = JsonConvert.SerializeObject(ShowGroupFilter);

            appSettings.ChecklistSettings = adjustedSettings;

            ShowSettingsPopup = false;

            SearchCommand.Execute();
        }

        /// <summary>
        /// Runs before text matching on every search, so subclasses can narrow the data without
        /// changing AllData.
        /// </summary>
        protected virtual IEnumerable<TData> PrefilterAllData(TData[] data) => data;

        protected virtual void LoadAdditionalChecklistSettings(SafeDictionary<string, object> settings) { }
        protected virtual void ResetAdditionalChecklistSettings() { }
        protected virtual void StoreAdditionalChecklistSettings(SafeDictionary<string, object> settings) { }
    }
}
