/*
 * Base view model that loads every TData record from a repository once, then filters it by text
 * through DoesMatch, orders it with OrderData, and publishes the result in Data. A settings popup
 * holds a sort direction and group filter. Both are read from the app's checklist settings during
 * Initialize and written back when the popup is hidden, under keys prefixed per type. Prepare
 * supplies the starting filter before Initialize runs. Subclasses adjust the pipeline through
 * PrefilterAllData, OrderData, DataLoaded and the three additional-settings hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Core.Helpers;
// ReSharper disable VirtualMemberCallInConstructor

namespace AlteTia.Core.ViewModels.Base
{
    public abstract class SearchableRepositoryDataWithFilterViewModel<TData> : MvxViewModel<string> where TData:ISearchable
    {
        private readonly IDatabaseRepository<TData> _databaseRepository;
        private int             _sortOrderIndex;
        protected string filter;
        protected IProgressDialog progressDialog;
        protected IAppSettings appSettings;
        private              bool            _showSettingsPopup;
        private              GroupFilterEntry[]  _showGroupFilter;
        private              TData[]                _data;

        /// <summary>
        /// Prefix for the settings keys, so a TData named Foo stores "Foo::SortOrderIndex" and
        /// "Foo::ShowGroupFilter".
        /// </summary>
        protected virtual string checklistSettingsPrefix => typeof(TData).Name;
        protected virtual bool shouldGenerateProgressDialog => true;

        /// <summary>
        /// Stays null until the repository load finishes, and searches return early until then.
        /// </summary>
        protected TData[] AllData { get; private set; }

        public string Filter
        {
            get { return filter; }
            set
            {
                // An ordinal comparison means setting the same text again neither raises a change
                // nor searches.
                if (string.Equals(filter, value, StringComparison.Ordinal))
                    return;

                filter = value;

                RaisePropertyChanged(() => Filter);

                // Clearing the filter reruns the search at once so the full list returns, while
                // non-empty text waits for an explicit SearchCommand.
                if (string.IsNullOrEmpty(filter))
                {
                    SearchCommand.Execute();
                }
            }
        }

        public bool ShowSettingsPopup
        {
            get { return _showSettingsPopup; }
            private set
            {
                if (_showSettingsPopup == value)
                    return;

                _showSettingsPopup = value;

                RaisePropertyChanged(() => ShowSettingsPopup);
            }
        }

        public int SortOrderIndex
        {
            get { return _sortOrderIndex; }
            set
            {
                if (_sortOrderIndex == value)
                    return;

                _sortOrderIndex = value;
                RaisePropertyChanged(() => SortOrderIndex);
            }
        }

        public GroupFilterEntry[] ShowGroupFilter
        {
            get { return _showGroupFilter; }
            private set
            {
                // Equals on arrays compares references, so a new array with identical entries
                // still raises a change.
                if (Equals(ShowGroupFilter, value))
                    return;

                _showGroupFilter = value;
                RaisePropertyChanged(() => ShowGroupFilter);
            }
        }

        public TData[] Data
        {
            get => _data;
            protected set
            {
                if (Equals(Data, value))
                    return;
                _data = value;
                RaisePropertyChanged(() => Data);
            }
        }

        public MvxCommand SearchCommand { get; }
        public MvxCommand ShowSettingsCommand { get; }
        public MvxCommand ResetSettingsCommand { get; }
        public MvxCommand HideSettingsCommand { get; }

        protected SearchableRepositoryDataWithFilterViewModel(IAppSettings settings, IDatabaseRepository<TData> databaseRepository)
        {
            _databaseRepository = databaseRepository;
            appSettings = settings;

            // Creation may be skipped here if the app is not loaded yet, and
            // OnSearchCommandExecute retries it.
            GenerateProgressDialog();

            ShowGroupFilter = new GroupFilterEntry[0];

            SearchCommand = new MvxCommand(OnSearchCommandExecute);
            ShowSettingsCommand = new MvxCommand(() =>
            {
                ShowSettingsPopup = true;
            });
            ResetSettingsCommand = new MvxCommand(OnResetSettingsCommandExecute);
            HideSettingsCommand = new MvxCommand(OnHideSettingsCommandExecute);
        }

        /// <summary>
        /// This writes the backing field directly, so neither a property change nor a search
        /// happens before Initialize.
        /// </summary>
        public override void Prepare(string parameter)
        {
            filter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The group filter is stored as a JSON string, and a null entry keeps the empty array
            // set in the constructor.
            var rawGroupFilter = appSettings.ChecklistSettings[checklistSettingsPrefix + "::ShowGroupFilter"];
            if (rawGroupFilter != null)
                ShowGroupFilter = JsonConvert.DeserializeObject<GroupFilterEntry[]>(rawGroupFilter.ToString());

            var sortOrderIndex = appSettings.ChecklistSettings[checklistSettingsPrefix + "::SortOrderIndex"];
            // This writes the backing field without a change notification, and an unparsable value
            // leaves it at 0 because TryParse sets the out value to 0.
            if (sortOrderIndex != null)
                int.TryParse(sortOrderIndex.ToString(), out _sortOrderIndex);

            LoadAdditionalChecklistSettings(appSettings.ChecklistSettings);

            // The load is not awaited, so Initialize returns before the data arrives and results
            // appear later through Data.
            _databaseRepository.GetAllAsync().ContinueWith(async data =>
            {
                try
                {
                    // Awaiting the finished task rethrows any repository failure into the catch
                    // below, where it is tracked and shown as an alert.
                    AllData = (await data).ToArray();
                    await DataLoaded();
                    // Searching after DataLoaded lets a subclass finish its own preparation first,
                    // and it applies the filter passed to Prepare.
                    SearchCommand.Execute();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Mvx.IoCProvider.Resolve<IUserDialogs>().Alert(ex.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                }
            });
        }

        /// <summary>
        /// The constant key keeps the input order, since OrderBy is stable, so by default results
        /// follow the repository order.
        /// </summary>
        protected virtual IOrderedEnumerable<TData> OrderData(IEnumerable<TData> data)
        {
            return data.OrderBy(d => 1);
        }

        protected virtual Task DataLoaded() => Task.CompletedTask;

        protected virtual void OnSearchCommandExecute()
        {
            try
            {
                if (AllData == null)
                    return;

                if (progressDialog == null)
                    GenerateProgressDialog();

                // The dialog is shown only once the app has loaded, even if it was created
                // earlier.
                if (FormsApp.ApplicationLoaded)
                    progressDialog?.Show();

                if (!string.IsNullOrEmpty(Filter))
                    Analytics.TrackEvent("Search request", new Dictionary<string, string>
                            {
                                {"type", typeof(TData).Name},
                                {"filter", Filter}
                            });

                var data = PrefilterAllData(AllData);

                // Any nonzero index reverses the OrderData result, so with the default ordering
                // index 1 gives the repository order backwards.
                if (SortOrderIndex != 0)
                    Data = OrderData(data.Where(d => d.DoesMatch(Filter))).Reverse().ToArray();
                else
                    Data = OrderData(data.Where(d => d.DoesMatch(Filter))).ToArray();
            }
            finally
            {
                // The finally block hides the dialog even when filtering throws or AllData is
                // still null.
                if(progressDialog?.IsShowing ?? false)
                    progressDialog?.Hide();
            }
        }

        /// <summary>
        /// The dialog is created at most once, as an indeterminate loader that does not show itself
        /// until Show is called.
        /// </summary>
        protected void GenerateProgressDialog()
        {
            if (FormsApp.ApplicationLoaded && progressDialog == null && shouldGenerateProgressDialog)
            {
                var userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();

                progressDialog = userDialogs.Progress(new ProgressDialogConfig
                {
                    Title = AppResources.ProgressDialog_Loading,
                    IsDeterministic = false,
                    AutoShow = false
                });
            }
        }

        private void OnResetSettingsCommandExecute()
        {
            ResetAdditionalChecklistSettings();

            // These values are reset only in memory, and HideSettingsCommand below persists them.
            ShowGroupFilter = new GroupFilterEntry[0];
            SortOrderIndex = 0;
            
            SearchCommand.Execute();

            // Hiding stores the reset values and searches again, so a reset runs the search twice.
            HideSettingsCommand.Execute();
            
            RaiseAllPropertiesChanged();
        }

        private void OnHideSettingsCommandExecute()
        {
            // The dictionary is changed and then assigned back, so the ChecklistSettings setter
            // receives the updated entries.
            var checklistSettings = appSettings.ChecklistSettings;

            StoreAdditionalChecklistSettings(checklistSettings);

            // The index is stored as an int, and Initialize reads it back through ToString and
            // TryParse.
            checklistSettings[checklistSettingsPrefix + "::SortOrderIndex"] = SortOrderIndex;
            checklistSettings[checklistSettingsPrefix + "::ShowGroupFilter"] = JsonConvert.SerializeObject(ShowGroupFilter);

            appSettings.ChecklistSettings = checklistSettings;

            ShowSettingsPopup = false;

            SearchCommand.Execute();
        }

        /// <summary>
        /// Subclasses can override this hook to narrow the full set before the text filter and
        /// ordering are applied.
        /// </summary>
        protected virtual IEnumerable<TData> PrefilterAllData(TData[] data) => data;

        /// <summary>
        /// This empty hook lets subclasses read their own entries during Initialize, before the
        /// data load starts.
        /// </summary>
        protected virtual void LoadAdditionalChecklistSettings(SafeDictionary<string, object> settings)
        {
            
        }

        /// <summary>
        /// This empty hook lets subclasses restore their own defaults before the shared settings
        /// are reset.
        /// </summary>
        protected virtual void ResetAdditionalChecklistSettings()
        {
            
        }

        /// <summary>
        /// This empty hook lets subclasses write their own entries into the dictionary before it is
        /// assigned back.
        /// </summary>
        protected virtual void StoreAdditionalChecklistSettings(SafeDictionary<string, object> settings)
        {
            
        }
    }
}
