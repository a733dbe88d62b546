using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using PropertyChanged;

namespace AlteTia.Core.Model.Data
{
	/// <summary>
	/// Collection whose IsDone is true only when all children are done; an empty group reads as
	/// done.
	/// </summary>
	public abstract class ProgressBaseGroup<TEntry> : ObservableCollection<TEntry> where TEntry : ProgressBaseModel
	{
		protected virtual IEnumerable<TEntry> Children => this;
        
		internal static bool IsChangingChilds { get; private set; }

		private bool _isChangingChildElements;
		private bool _isGettingGroupDoneValue;
		private int _groupDoneReadVersion;
		// The woven equality check would read the getter first and so trip the read guard.
		[DoNotCheckEquality]
		public bool IsDone
		{
			get
			{
				try
				{
					_isGettingGroupDoneValue = true;
					return Children.All(e => e.IsDone);
				}
				finally
				{
					// The read flag stays set for 200 ms after the latest read so a setter call triggered
					// by the display reading the value is ignored.
					var readVersion = ++_groupDoneReadVersion;
					Task.Run(async () =>
					{
						await Task.Delay(200);
						if (readVersion == _groupDoneReadVersion)
							_isGettingGroupDoneValue = false;
					});
				}
			}
			set
			{
				try
				{
					if (_isGettingGroupDoneValue) return;
					// The static flag is shared by all groups and stays set 200 ms after the loop,
					// while the instance flag only covers the loop itself.
					IsChangingChilds = _isChangingChildElements = true;

					// Each child change raises no group notification, because the instance flag is
					// set.
					foreach (var child in Children)
						child.IsDone = value;

					Analytics.TrackEvent("Change done status", new Dictionary<string, string>{ {"type", GetType().Name} });
				}
				finally
				{
					_isChangingChildElements = false;
					Task.Run(async () =>
					{
						await Task.Delay(200);
						IsChangingChilds = false;
					});
					
				}
			}
		}

		/// <summary>
		/// Hides the base Add, so items added through a base-class or interface reference get no
		/// IsDone subscription.
		/// </summary>
		public new void Add(TEntry item)
		{
			item.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(ProgressBaseModel.IsDone) && !_isChangingChildElements)
					OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsDone)));
			};

			base.Add(item);
		}
	}
}
