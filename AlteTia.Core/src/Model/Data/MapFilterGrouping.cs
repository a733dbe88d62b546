/*
 * Groups filter entries under a localized title and exposes one combined on/off value for them.
 * When no entry is special, the grouping listens to each entry's change events and re-raises
 * CurrentValue. It does not re-raise while its own setter pushes a value down to every entry.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.CompilerServices;
using AlteTia.Core.Resources;
using System.ComponentModel;
using SQLite;
using Xamarin.Forms.Internals;
using PropertyChanged;

namespace AlteTia.Core.Model.Data
{
	public class MapFilterGrouping : BaseModel, INotifyPropertyChanged
	{
		private string _title;
		public string TitleKey => _title;
		public string Title
		{
			get => AppResources.ResourceManager.GetString("MapFilterGrouping_" + _title) ?? _title;
			set => _title = value;
		}

		public bool ShowTitle { get; set; }

		private MapFilterEntry[] _entries;
		private bool _ignoreChanges;
		public bool CurrentValue
		{
			// True only if every entry holds a boxed true; null or non-bool values count as false,
			// and an empty array yields true.
			get => Entries != null && Entries.All(e => (e.CurrentValue as bool?) ?? false);
			set
			{
				try
				{
					if (_ignoreChanges || CurrentValue == value)
						return;

					// Suppresses the per-entry notifications raised while the loop below writes
					// each entry.
					_ignoreChanges = true;

					foreach (var entry in Entries)
						entry.CurrentValue = value;
				}
				finally
				{
					_ignoreChanges = false;
				}
			}
		}

		public bool AllBooleanValues { get; private set; }

		public MapFilterEntry[] Entries
		{
			get => _entries;
			set
			{
				_entries = value;
				AllBooleanValues = _entries.All(e => !e.IsSpecial);
				if (AllBooleanValues)
				{
					foreach (var child in _entries)
					{
						child.PropertyChanged += (sender, args) =>
						{
							if (!_ignoreChanges)
								OnPropertyChanged(nameof(CurrentValue));
						};
					}
				}
			}
		}
        
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
