/*
 * Shows the sponsors from a shared root view model, narrowed by a predicate supplied in Prepare,
 * ranked by value and searchable by name. Prepare must run first: it subscribes to the root's
 * DataLoaded event, and the handler builds the ranked list once and then unsubscribes.
 * SearchCommand filters that cached list into Sponsors, and clearing the filter text re-runs it to
 * restore the full list. IsLoading starts true and drives whether the empty-data message shows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using sf = AlteTia.Core.Properties.PropertyNamesOf<AlteTia.Core.ViewModels.SponsorViewModel>;

namespace AlteTia.Core.ViewModels
{
	public class SponsorViewModel : MvxViewModel<(SponsorRootViewModel rootViewModel, string title, string icon, Func<SponsorEntry, bool> sponsorFilter)>
	{
		private SponsorRootViewModel _rootViewModel;
		private Func<SponsorEntry, bool> _sponsorFilter;
		private SponsorViewModelEntry[] _allData;
		private string _filter;

		private string title;
		public string Title
		{
			get => title;
			private set
			{
				if (string.Equals(title, value, StringComparison.Ordinal))
				{
					return;
				}

				title = value;
				RaisePropertyChanged(() => Title);
			}
		}

		private string icon;
		public string Icon
		{
			get => icon;
			private set
			{
				if (string.Equals(icon, value, StringComparison.Ordinal))
				{
					return;
				}

				icon = value;
				RaisePropertyChanged(() => Icon);
			}
		}

		private bool isLoading = true;
		public bool IsLoading
		{
			get => isLoading;
			private set
			{
				if (isLoading == value)
				{
					return;
				}

				isLoading = value;
				// The message visibility is derived from IsLoading, so bindings are told about it
				// whenever loading toggles.
				RaisePropertyChanged(() => NoDataAvailableMessageVisibility);
				RaisePropertyChanged(() => IsLoading);
			}
		}

		/// <summary>
		/// True only after loading ends with no search text and no cached data, which happens when
		/// the root reported no sponsors.
		/// </summary>
		public bool NoDataAvailableMessageVisibility => !IsLoading && string.IsNullOrWhiteSpace(Filter) && _allData == null;

		public string Filter
		{
			get => _filter;
			set
			{
				if (_filter != value)
				{
					_filter = value;

					RaisePropertyChanged(() => NoDataAvailableMessageVisibility);
					RaisePropertyChanged(() => Filter);

					// A non-empty filter waits for an explicit SearchCommand, while clearing it
					// restores every entry at once.
					if (string.IsNullOrEmpty(_filter))
					{
						SearchCommand.Execute();
					}
				}
			}
		}

		private SponsorViewModelEntry[] sponsors;
		public SponsorViewModelEntry[] Sponsors
		{
			get => sponsors;
			private set
			{
				if (Equals(Sponsors, value))
				{
					return;
				}

				sponsors = value;
				RaisePropertyChanged(() => Sponsors);
			}
		}

		public MvxAsyncCommand SearchCommand { get; }

		public SponsorViewModel() => SearchCommand = new MvxAsyncCommand(OnSearchCommandExecute);

		public override void Prepare((SponsorRootViewModel rootViewModel, string title, string icon, Func<SponsorEntry, bool> sponsorFilter) parameter)
		{
			_rootViewModel = parameter.rootViewModel;
			_sponsorFilter = parameter.sponsorFilter;

			Title = parameter.title;
			Icon = parameter.icon;

			// The handler detaches itself on first call, so the list is built at most once per
			// subscription.
			_rootViewModel.DataLoaded += OnRootDataLoaded;
		}

		private Task OnSearchCommandExecute()
		{
			// Before the root data arrives there is nothing to search, so the command does
			// nothing.
			if (_allData == null)
			{
				return Task.CompletedTask;
			}

			try
			{
				IsLoading = true;

				// Matching is a case-insensitive substring test on Name; entries with a null Name
				// never match a non-empty filter.
				Sponsors = !string.IsNullOrEmpty(_filter)
					? _allData.Where(s => s.Name?.ToLower().Contains(_filter?.ToLower()) ?? false).ToArray()
					: _allData;

				return Task.CompletedTask;
			}
			finally
			{
				// Runs even if filtering throws, so the view never stays in the loading state.
				IsLoading = false;
			}
		}

		private void OnRootDataLoaded(object sender, EventArgs e)
		{
			_rootViewModel.DataLoaded -= OnRootDataLoaded;

			if (_rootViewModel.Sponsors == null || !_rootViewModel.Sponsors.Any())
			{
				// No data is cached here, which leaves _allData null and makes the no-data message
				// visible.
				IsLoading = false;
				return;
			}

			// Keeps sponsors with at least one entry passing the filter, trims each sponsor's Data
			// to those entries, sorts by Value descending and keeps at most 999.
			var data = _rootViewModel.Sponsors
						.Where(s => s.Data.Any(_sponsorFilter))
						.Select(sponsor => new SponsorViewModelEntry
						{
							Name = sponsor.Name,
							ImageUrl = sponsor.ImageUrl,
							Data = sponsor.Data.Where(_sponsorFilter).ToArray()
						})
						.OrderByDescending(s => s.Value)
						.Take(999)
						.ToArray();

			// The first three places get their own icons, places four to ten share one, and the
			// rest get none; Placement is 1-based, so with 12 sponsors the last two show 11 and 12
			// without an icon.
			for (var i = 0; i < data.Length; i++)
			{
				if (i == 0)
				{
					data[i].Icon = "Sponsor_Rank1.png";
				}
				else if (i == 1)
				{
					data[i].Icon = "Sponsor_Rank2.png";
				}
				else if (i == 2)
				{
					data[i].Icon = "Sponsor_Rank3.png";
				}
				else if (i < 10)
				{
					data[i].Icon = "Sponsor_RankOther.png";
				}

				data[i].Placement = i + 1;
			}

			_allData = data;

			SearchCommand.Execute();
		}
	}
}
