/*
 * Builds per-category collection statistics for the active mode from stored map entries and
 * statistic mappings. Initialize loads the region filters once into a static field shared by every
 * instance and then computes the statistics. While the view is visible, a messenger subscription
 * recomputes them on each progress-changed event; ViewDisappeared removes it. Completion flags
 * come from the JSON progress setting and are applied to entries before they are counted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using sf = AlteTia.Core.Properties.PropertyNamesOf<AlteTia.Core.ViewModels.StatisticViewModel>;

namespace AlteTia.Core.ViewModels
{
	public class StatisticViewModel : MvxViewModel
	{
		private readonly IAppSettings _settings;
		private readonly IMvxMessenger _messenger;
		private readonly IMapEntryDatabaseRepository _mapEntryDatabaseRepository;
		private readonly IRegionFilterDatabaseRepository _regionFilterDatabaseRepository;
		private readonly IStatisticMappingDatabaseRepository _statisticMappingDatabaseRepository;
		private MvxSubscriptionToken _subscriptionToken;
		/// <summary>
		/// Static, so it is filled by the first instance to initialize and reused by later ones.
		/// </summary>
		private static RegionFilter[] _regionFilters;

		private StatisticGroup[] statistics;
		public StatisticGroup[] Statistics
		{
			get => statistics;
			private set
			{
				if (Equals(Statistics, value))
				{
					return;
				}

				statistics = value;
				RaisePropertyChanged(() => Statistics);
			}
		}

		/// <summary>
		/// Not used in this class.
		/// </summary>
		private readonly Func<MapEntry, string> _statisticGrouping = (MapEntry e) => e.Map;
		private readonly Func<MapEntry, string> _groupName = (MapEntry e) => AppResources.ResourceManager.GetString($"MapName_{e.Map}");

		public StatisticViewModel(IAppSettings settings,
								  IMvxMessenger messenger,
								  IMapEntryDatabaseRepository mapEntryDatabaseRepository,
								  IRegionFilterDatabaseRepository regionFilterDatabaseRepository,
								  IStatisticMappingDatabaseRepository statisticMappingDatabaseRepository)
		{
			_settings = settings;
			_messenger = messenger;
			_mapEntryDatabaseRepository = mapEntryDatabaseRepository;
			_regionFilterDatabaseRepository = regionFilterDatabaseRepository;
			_statisticMappingDatabaseRepository = statisticMappingDatabaseRepository;
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			if (_regionFilters == null)
			{
				_regionFilters = (await _regionFilterDatabaseRepository.GetAllAsync()).ToArray();
			}

			await LoadStatistic();
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();

			// The token is kept so ViewDisappeared can unsubscribe; without that, events would
			// keep reloading data for a hidden view.
			_subscriptionToken = _messenger.Subscribe<AppEvent>(async e =>
			{
				if (e.Event == AppEvent.OccuredEvent.ProgressChanged)
				{
					await LoadStatistic();
				}
			});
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

		private async Task LoadStatistic()
		{
			var entries = (await _mapEntryDatabaseRepository.GetAllAsync()).ToArray();
			var mappings = (await _statisticMappingDatabaseRepository.GetAllAsync()).ToArray();

			// Must run before counting, since Collected relies on the IsDone flags set here.
			LoadProgress(entries);

			var statistics = new List<StatisticGroup>();
			var summary = new StatisticGroup(AppResources.Statistic_Summary);

			// Mappings sort by SortOrder, ties by localized name; an entry whose Type appears in
			// several mappings is counted in each.
			foreach (var mapping in mappings.OrderBy(m => m.SortOrder).ThenBy(m => AppResources.ResourceManager.GetString(m.Name)))
			{
				var statisticEntries = entries.Where(e => mapping.AssignedTypesArray.Contains(e.Type)).ToArray();

				// Mappings with no matching entries are left out of the summary.
				if (statisticEntries.Any())
				{
					summary.Add(new StatisticEntry(mapping.Icon,
												   AppResources.ResourceManager.GetString(mapping.Name),
												   statisticEntries.Length)
					{
						Collected = statisticEntries.Count(e => e.IsDone)
					});
				}
			}

			// With no matching mappings at all, Statistics becomes an empty array rather than
			// holding an empty group.
			if (summary.Any())
			{
				statistics.Insert(0, summary);
			}

			Statistics = statistics.ToArray();
		}

		private void LoadProgress(MapEntry[] entries)
		{
			// The setting maps a mode to entry keys and done flags; entries missing from the
			// active mode count as not done.
			var data = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_settings.Progress);
			var mode = _settings.ActiveMode;

			// If the active mode has no stored progress, the entries' IsDone values are left as
			// loaded.
			if (data.ContainsKey(mode))
			{
				foreach (var entry in entries)
				{
					entry.IsDone = data[mode].ContainsKey(entry.Key) && data[mode][entry.Key];
				}
			}
		}

		public class StatisticGroup : ObservableCollection<StatisticEntry>
		{
			public string Name { get; }

			public float Progress
			{
				get
				{
					if (!this.Any())
					{
						return 100;
					}

					// Uses totals across the group, not an average of entry percentages: totals 10
					// and 30 with 5 and 15 collected give 100 / 40 * 20 = 50.
					return 100f / this.Sum(e => e.Total) * this.Sum(e => e.Collected);
				}
			}

			public StatisticGroup(string name) => Name = name;
		}

		public class StatisticEntry
		{
			public string Icon { get; }

			public string Name { get; }

			public int Collected { get; set; }

			public int Total { get; set; }

			public string CollectedText => $"{Collected} / {Total}";

			/// <summary>
			/// A percentage of this entry alone, e.g. 3 collected of 12 gives 25.
			/// </summary>
			public float Progress => (100f / Total) * Collected;

			public StatisticEntry(string icon, string name, int total)
			{
				Icon = icon;
				Name = name;
				Total = total;
			}
		}
	}
}
