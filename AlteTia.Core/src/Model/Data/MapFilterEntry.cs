/*
 * Holds one map filter option: its key, its current value and, for choice filters, the allowed
 * values. The display name, icon and value labels are resolved from resources, falling back to the
 * raw key or value.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;
using AlteTia.Core.Resources;
using Xamarin.Forms.Internals;
using PropertyChanged;
using AlteTia.Resources;

namespace AlteTia.Core.Model.Data
{
	public class MapFilterEntry : INotifyPropertyChanged
	{
		public string Icon => ResourceAccess.GetIconPathForType(Key);
		public string Key { get; set; }

		[JsonIgnore]
		public string Name => AppResources.ResourceManager.GetString("MapFilterEntry_" + Key) ?? Key;

		private object _currentValue;
		public object CurrentValue
		{
			get => _currentValue;
			set
			{
				if (object.Equals(_currentValue, value)) return;
				_currentValue = value;
			}
		}

		public int CurrentValueIndex
		{
			// Returns -1 when there are no allowed values or the current value is not among them.
			// Setting index 1 on values [a, b] makes CurrentValue b.
			get => PossibleValues == null || !PossibleValues.Any() ? -1 : PossibleValues.IndexOf(CurrentValue);
			set
			{
				if (CurrentValueIndex == value)
					return;

				CurrentValue = PossibleValues[value];
			}
		}

		public bool IsSpecial { get; set; }

		public string[] PossibleValues { get; set; }

		[JsonIgnore]
		public string[] TranslatedValues => PossibleValues?.Select(v => AppResources.ResourceManager.GetString($"MapFilterEntry_{Key}_{v}") ?? v).ToArray();

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
