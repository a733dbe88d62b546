/*
 * Base for searchable entries that carry a done flag; it extends text search with progress
 * keywords.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using PropertyChanged;
using AlteTia.Core.Helpers;

namespace AlteTia.Core.Model.Data
{
	public abstract class ProgressBaseModel : SearchableDefaultBaseModel, INotifyPropertyChanged
	{
		private bool _isDone;
		public bool IsDone { get => _isDone; set
			{
				if (_isDone == value) return;
				_isDone = value;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));

		public override bool DoesMatch(string filter)
		{
			if (!string.IsNullOrEmpty(filter))
			{
				// The filter is lowercased and trimmed. A match succeeds if any ProgressMatches
				// key is contained in the filter and its predicate accepts this entry; otherwise
				// the base search decides.
				var extendedFilter = filter.ToLower().Trim();
				foreach (var match in FlagHelper.ProgressMatches)
				{
					if (extendedFilter.Contains(match.Key) && match.Value(this))
						return true;
				}
			}

			return base.DoesMatch(filter);
		}
	}
}
