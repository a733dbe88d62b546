/*
 * Builds and runs a tabbed checklist screen. Initialize prepares the checklist entries, hooks each
 * entry's IsDone changes, opens one tab per non-empty group, sets the static IsLoaded flag and
 * then applies saved progress. Progress is stored in app settings as JSON keyed first by mode and
 * then by entry key. LoadProgress copies the active mode's values onto the entries. Entry changes
 * are queued and merged back by StoreProgress, and the two in-progress flags stop loading and
 * storing from running into each other. Deep links passed to Init wait on IsLoaded before choosing
 * a tab and an entry.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Pages;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
	public class CollectableRootViewModel : MvxViewModel
	{
		private readonly IAppSettings _appSettings;
		private readonly IMvxMessenger _messenger;
		private readonly IMvxNavigationService _navigationService;

		private readonly IMvxFormsPagePresenter _formsPagePresenter;
		private readonly ICollectableGroupsDatabaseRepository _collectableGroupsDatabaseRepository;
		private readonly ICollectableGroupsDisplayDatabaseRepository _collectableGroupsDisplayDatabaseRepository;
		private readonly IMapEntryDatabaseRepository _mapEntryDatabaseRepository;

		private ITitleTabViewModel _titleTabViewModel;

		/// <summary>
		/// Holds IsDone changes that are not yet saved. StoreProgress empties it in one pass. If a
		/// store is skipped, the changes stay here until the next store.
		/// </summary>
		private readonly Queue<(string entryKey, bool isDone)> _progressChangeQueue = new Queue<(string entryKey, bool isDone)>();
		/// <summary>
		/// Set while one handler call is waiting to store. Any change that arrives in that time is
		/// only added to the queue and is saved by that pending store.
		/// </summary>
		private bool _alreadyWaitingForUpdate;

		private MapEntry[] _entries;
		private MvxSubscriptionToken _subscriptionToken;

		private bool _initialProgressLoaded;
		private bool _isProgressLoading;
		private bool _isProgressStoring;

        /// <summary>
        /// Static so that the static ShowEntryWhenLoaded can poll it. The constructor resets it, so
        /// a new instance makes pending deep links wait again.
        /// </summary>
        public static bool IsLoaded { get; private set; }

		public string Title => _titleTabViewModel?.ParentTitle ?? AppResources.CollectableRootPage_Title;

        public CollectableRootViewModel(IAppSettings appSettings, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxFormsPagePresenter formsPagePresenter,
			ICollectableGroupsDatabaseRepository collectableGroupsDatabaseRepository,
			ICollectableGroupsDisplayDatabaseRepository collectableGroupsDisplayDatabaseRepository,
			IMapEntryDatabaseRepository mapEntryDatabaseRepository)
		{
            IsLoaded = false;
			_appSettings = appSettings;
			_messenger = messenger;
			_navigationService = navigationService;

			_formsPagePresenter = formsPagePresenter;
			_collectableGroupsDatabaseRepository = collectableGroupsDatabaseRepository;
			_collectableGroupsDisplayDatabaseRepository = collectableGroupsDisplayDatabaseRepository;
			_mapEntryDatabaseRepository = mapEntryDatabaseRepository;

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string> {
		        { "viewModel", GetType().Name }
		    });
        }

		/// <summary>
		/// list is a group key and entry is a URL-encoded entry key, for example "a%20b" becomes "a
		/// b". An empty list does nothing. An unknown entry key gives a null entry, so only the tab
		/// is selected. ShowEntryWhenLoaded is not awaited, so this returns before the screen has
		/// loaded.
		/// </summary>
		public void Init(string list, string entry)
		{
			if (!string.IsNullOrEmpty(list))
			{
				if (!string.IsNullOrEmpty(entry))
				{
					entry = WebUtility.UrlDecode(entry);
				}

				var mapEntry = !string.IsNullOrEmpty(entry)
					? _mapEntryDatabaseRepository.GetFilteredFirst(e => e.Key == entry) : null;

				ShowEntryWhenLoaded(list, mapEntry);
			}
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			var (entries, sortedResult) = await ChecklistHelper.PrepareChecklistContent(_appSettings, _mapEntryDatabaseRepository, _collectableGroupsDisplayDatabaseRepository, _collectableGroupsDatabaseRepository);
			_entries = entries;
			foreach (var entry in _entries)
			{
				entry.PropertyChanged += OnEntryPropertyChanged;
			}

			await Task.Delay(100);

			await ShowTabViewModels(sortedResult);

			IsLoaded = true;

			// ViewAppeared skips loading while _entries is still null. This makes sure progress is
			// applied once the entries exist, unless an earlier load already succeeded.
			if (!_initialProgressLoaded)
			{
				LoadProgress();
			}
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();

			// A strong reference keeps the handler alive until ViewDisappeared unsubscribes it and
			// clears the token.
			_subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
			{
				if (e.Event == AppEvent.OccuredEvent.ProgressChanged)
				{
					LoadProgress();
				}
			}, MvxReference.Strong);

			if (_entries != null && _entries.Any())
			{
				LoadProgress();
			}
		}

		public override void ViewDisappeared()
		{
			if (_subscriptionToken != null)
			{
				_messenger.Unsubscribe<AppEvent>(_subscriptionToken);
				_subscriptionToken = null;
			}

			base.ViewDisappeared();
		}

		/// <summary>
		/// A view model that does not implement ITitleTabViewModel leaves _titleTabViewModel null,
		/// so Title falls back to the resource string.
		/// </summary>
		public void SetCurrentTabViewModel(IMvxViewModel viewModel)
		{
			_titleTabViewModel = viewModel as ITitleTabViewModel;

			RaisePropertyChanged(() => Title);
		}

        /// <summary>
        /// Polls every 250 ms and always waits at least once, with no time limit. It looks for a
        /// tab whose GroupKey matches. If none matches, it tries the group list in the More tab. If
        /// that also fails, the current tab stays selected. Page switches are posted to the main
        /// thread, and the 100 ms pauses let them run before CurrentPage is read back.
        /// </summary>
        internal static async Task ShowEntryWhenLoaded(string groupKey, MapEntry entry)
        {
            do
            {
                await Task.Delay(250);
            } while (!IsLoaded);

            var activeTabbedPage = FormsApp.GetCurrentActivePage<TabbedPage>();
            if (activeTabbedPage != null)
            {

                var targetPage = activeTabbedPage.CurrentPage;
                var targetViewModel = ((MvxContentPage)targetPage).ViewModel as ICollectableTabViewModel;

                var found = false;
                foreach (var page in activeTabbedPage.Children.Cast<MvxContentPage>())
                {
                    if (page.ViewModel is ICollectableTabViewModel tabVM && tabVM.GroupKey == groupKey)
                    {
                        targetPage = page;
                        targetViewModel = tabVM;
                        found = true;
                        break;
                    }
                }

                var shownViaMoreTab = false;
                if (!found)
                {
                    // The More tab is looked for as the last child, which is where
                    // ShowTabViewModels appends it.
                    var moreTab = activeTabbedPage.Children.LastOrDefault() as CollectableMoreTabPage;
                    if (moreTab != null)
                    {
                        var entryToShow = moreTab.ViewModel.Data.FirstOrDefault(d => d.Data.Key == groupKey);
                        if (entryToShow != null)
                        {
                            // After the command runs, the last child is selected and read back as
                            // the target. That is why this path skips the selection step further
                            // down.
                            moreTab.ViewModel.ShowTabCommand.Execute(entryToShow);

                            await Task.Delay(100);

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                activeTabbedPage.CurrentPage = activeTabbedPage.Children.LastOrDefault();
                            });

                            await Task.Delay(100);

                            targetPage = activeTabbedPage.CurrentPage;
                            targetViewModel = ((MvxContentPage)targetPage).ViewModel as ICollectableTabViewModel;
                            shownViaMoreTab = true;
                        }
                    }
                }

                if (!shownViaMoreTab)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        activeTabbedPage.CurrentPage = targetPage;
                    });

                    await Task.Delay(100);
                }

                if (entry != null)
                {
                    targetViewModel?.ShowEntry(entry);
                }
            }
        }

		/// <summary>
		/// Returns at once while a store is running. Example: with Progress {"m":{"k1":true}} and
		/// ActiveMode "m", entry k1 becomes done and every other entry not done. If the active mode
		/// is missing, entries are left as they are. Errors are reported but not rethrown. In that
		/// case _initialProgressLoaded stays false, so Initialize loads again.
		/// </summary>
		private void LoadProgress()
		{
			if (_isProgressStoring)
			{
				return;
			}

			try
			{
				_isProgressLoading = true;

                // Settings that are not fully set up are first initialized with the default mode,
                // so ActiveMode and Progress can be read.
                if (!_appSettings.AppSettingsFullyInitialized)
                {
                    var defaultMode = Mvx.IoCProvider.Resolve<IModeDatabaseRepository>().GetDefault();
                    _appSettings.Init(defaultMode);
                }

                var progressDictionary = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_appSettings.Progress);
				if (progressDictionary != null && progressDictionary.ContainsKey(_appSettings.ActiveMode))
				{
					foreach (var entry in _entries)
					{
						entry.IsDone = progressDictionary[_appSettings.ActiveMode].ContainsKey(entry.Key) && progressDictionary[_appSettings.ActiveMode][entry.Key];
					}
				}

				_initialProgressLoaded = true;
			}
			catch (Exception exc)
			{
				Crashes.TrackError(exc);
			}
			finally
			{
				_isProgressLoading = false;
			}
		}

		/// <summary>
		/// Returns while a load is running and leaves the queue untouched. It rebuilds the active
		/// mode's map from the stored values of all unfiltered entries, keeps only true values,
		/// applies the queued changes and writes the result back. Example: stored
		/// {"m":{"a":true,"b":false}}, queue (c,true),(a,false) gives {"a":false,"c":true}.
		/// </summary>
		private void StoreProgress()
		{
			if (_isProgressLoading)
			{
				return;
			}

			try
			{
				_isProgressStoring = true;

				string activeMode = _appSettings.ActiveMode;

				// Yields nothing when the active mode has no stored map, so the new map then holds
				// only queued changes. It reads Progress only when enumerated, which ToList
				// forces.
				IEnumerable<(string, bool)> GetLocalProgressDictionary(IEnumerable<MapEntry> mapEntries)
				{
					MapEntry[] entries = mapEntries.ToArray();

					var localProgressDictionary = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_appSettings.Progress);

					if (localProgressDictionary != null && localProgressDictionary.ContainsKey(activeMode))
					{
						foreach (var e in entries)
						{
							yield return (e.Key, localProgressDictionary[activeMode].ContainsKey(e.Key) && localProgressDictionary[activeMode][e.Key]);
						}
					}
				}

				var list = GetLocalProgressDictionary(_mapEntryDatabaseRepository.GetAllUnfiltered()).ToList();
				var oldProgressDictionary = new Dictionary<string, bool>();
				// Only true values are copied, and an entry key that appears more than once is
				// added once.
				foreach (var item in list.Where(e => e.Item2))
				{
					if (!oldProgressDictionary.ContainsKey(item.Item1))
					{
						oldProgressDictionary.Add(item.Item1, item.Item2);
					}
					else
					{
						if (!oldProgressDictionary[item.Item1])
						{
							oldProgressDictionary[item.Item1] = item.Item2;
						}
					}
				}

				// Changes are applied in queue order, so the last change for a key wins.
				while (_progressChangeQueue.Any())
				{
					var changeData = _progressChangeQueue.Dequeue();
					if (oldProgressDictionary.ContainsKey(changeData.entryKey))
					{
						oldProgressDictionary[changeData.entryKey] = changeData.isDone;
					}
					else
					{
						oldProgressDictionary.Add(changeData.entryKey, changeData.isDone);
					}
				}

				var allEntriesProgressDictionary = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_appSettings.Progress);
				if (allEntriesProgressDictionary != null)
				{
					if (allEntriesProgressDictionary.ContainsKey(activeMode))
					{
						allEntriesProgressDictionary[activeMode] = oldProgressDictionary;
					}
					else
					{
						allEntriesProgressDictionary.Add(activeMode, oldProgressDictionary);
					}
				}

				var serializedProgress = JsonConvert.SerializeObject(allEntriesProgressDictionary, new BooleanJsonConverter());
				_appSettings.Progress = serializedProgress;
			}
			finally
			{
				_isProgressStoring = false;
			}
		}

		/// <summary>
		/// Changes made while ProgressBaseGroup&lt;MapEntry&gt;.IsChangingChilds is set are
		/// collected during the 200 ms polling and then stored in one pass. After storing, it
		/// refreshes Title and tells the current tab that progress changed. The flag is cleared in
		/// finally, so an exception does not block later stores.
		/// </summary>
		private async void OnEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(MapEntry.IsDone))
			{
				if (sender is MapEntry entry)
				{
					_progressChangeQueue.Enqueue((entry.Key, entry.IsDone));

					if (_alreadyWaitingForUpdate)
					{
						return;
					}

					try
					{
						_alreadyWaitingForUpdate = true;

						while (ProgressBaseGroup<MapEntry>.IsChangingChilds)
						{
							await Task.Delay(200);
						}

						StoreProgress();

						await RaisePropertyChanged(() => Title);

						if (_titleTabViewModel is ICollectableTabViewModel tabViewModel)
						{
							tabViewModel.ProgressChanged();
						}
					}
					finally
					{
						_alreadyWaitingForUpdate = false;
					}
				}
			}
		}

		/// <summary>
		/// Groups with no entries are dropped. Example: orders 1, 2, 4, 5 give tabs for 1 and 2
		/// plus a More tab holding 4 and 5. Orders 1, 2, 4 give three tabs, because a single
		/// higher-order group stays a tab. Grouped display also passes GroupBy and SortBy.
		/// </summary>
		public async Task ShowTabViewModels(Dictionary<CollectableGroupsDisplay, List<MapEntry>> data)
		{
			// Load only entries with content
			var groupsWithContent = data.Where(p => p.Value.Any()).ToArray();

			// Groups with a higher order go to the "More" tab, if there are several of them
			var otherGroups = groupsWithContent.Where(p => p.Key.GroupOrder > 3).ToArray();
			var tabGroups = groupsWithContent;
			if (otherGroups.Length > 1)
			{
				tabGroups = groupsWithContent.Where(p => p.Key.GroupOrder <= 3).ToArray();
			}

			// Display every remaining group in a tab
			foreach (var p in tabGroups)
			{
				if (p.Key.Display == GroupDisplay.Grouped)
				{
					await _navigationService.Navigate<CollectableGroupingViewModel, CollectableDataModel>(new CollectableDataModel(p.Key.GroupKey, p.Key.GroupBy, p.Key.SortBy, p.Value, p.Key.Header, p.Key.Footer));
				}
				else
				{
					await _navigationService.Navigate<CollectableViewModel, CollectableDataModel>(new CollectableDataModel(p.Key.GroupKey, p.Value, p.Key.Header, p.Key.Footer));
				}
			}

			// Load every other group in an own tab (via "More" tab)
			if (otherGroups.Length > 1)
			{
				var dataSource = otherGroups.Select(p => new CollectableDataModel(p.Key.GroupKey, p.Key.GroupBy, p.Key.SortBy, p.Value, p.Key.Header, p.Key.Footer));
				var request = new MvxViewModelInstanceRequest(typeof(CollectableMoreTabViewModel));
				// The More view model is loaded directly with the data source as its parameter.
				// Its page is appended to the first TabbedPage in the presenter's page tree. If
				// there is none, the page is not shown.
				request.ViewModelInstance = _formsPagePresenter.ViewModelLoader.LoadViewModel(request, dataSource, null, null);

				var otherPage = _formsPagePresenter.CreatePage(typeof(CollectableMoreTabPage), request, attribute: new MvxTabbedPagePresentationAttribute(TabbedPosition.Tab));

				var tabbedPage = _formsPagePresenter.CurrentPageTree.FirstOrDefault(p => p is TabbedPage) as TabbedPage;
				tabbedPage?.Children.Add(otherPage);
			}
		}

		/// <summary>
		/// Parameter passed to the tab view models. The shorter constructor leaves GroupBy and
		/// SortBy null.
		/// </summary>
		public class CollectableDataModel
		{
			public string Key { get; set; }

			public string GroupBy { get; set; }
			public string SortBy { get; set; }

			public IList<MapEntry> Data { get; set; }

			public string Header { get; set; }
			public string Footer { get; set; }

			public CollectableDataModel(string key, IList<MapEntry> data, string header = null, string footer = null)
                : this(key, null, null, data, header, footer)
			{
			}

			public CollectableDataModel(string key, string groupBy, string sortBy, IList<MapEntry> data, string header = null, string footer = null)
			{
				Key = key;
				GroupBy = groupBy;
				SortBy = sortBy;
				Data = data;
				Header = header;
				Footer = footer;
			}
		}
	}
}
