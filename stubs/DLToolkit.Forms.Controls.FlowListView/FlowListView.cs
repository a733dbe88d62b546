// Stand-in for DLToolkit.Forms.Controls.FlowListView: a ListView whose rows are ViewCells showing FlowColumnTemplate
// for each item of the row (FlowColumnCount columns, else as many as FlowColumnMinWidth fits, 1 while the width is
// unknown). Grouped when grouping is on and the items are groups; each group's Key is the source group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// Only None exists here, while the library's enum also has First, Last and proportional modes
    /// that widen the columns to fill a row.
    /// </summary>
    public enum FlowColumnExpand { None }

    public class FlowGroup : List<List<object>>
    {
        public FlowGroup(object key) { Key = key; }

        public object Key { get; }
    }

    public class FlowListView : ListView
    {
        static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(FlowListView), defaultValue, propertyChanged: (b, o, n) => ((FlowListView)b).Refresh());

        public static readonly BindableProperty FlowItemsSourceProperty = Create<IList>(nameof(FlowItemsSource));
        public static readonly BindableProperty FlowColumnTemplateProperty = Create<DataTemplate>(nameof(FlowColumnTemplate));
        public static readonly BindableProperty FlowColumnExpandProperty = Create(nameof(FlowColumnExpand), FlowColumnExpand.None);
        public static readonly BindableProperty FlowColumnMinWidthProperty = Create(nameof(FlowColumnMinWidth), 50d);
        public static readonly BindableProperty FlowColumnCountProperty = Create<int?>(nameof(FlowColumnCount));

        readonly List<INotifyCollectionChanged> _observed = new List<INotifyCollectionChanged>();
        int _columns = 1;

        public FlowListView() : this(ListViewCachingStrategy.RetainElement) { }

        public FlowListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemTemplate = new DataTemplate(() => new RowCell(this));
        }

        public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }
        public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }
        public FlowColumnExpand FlowColumnExpand { get => (FlowColumnExpand)GetValue(FlowColumnExpandProperty); set => SetValue(FlowColumnExpandProperty, value); }
        public double FlowColumnMinWidth { get => (double)GetValue(FlowColumnMinWidthProperty); set => SetValue(FlowColumnMinWidthProperty, value); }
        public int? FlowColumnCount { get => (int?)GetValue(FlowColumnCountProperty); set => SetValue(FlowColumnCountProperty, value); }

        public void FlowScrollTo(object item, ScrollToPosition position, bool animated)
        {
            foreach (var entry in ItemsSource ?? new object[0])
            {
                if (entry is FlowGroup group && group.FirstOrDefault(r => r.Contains(item)) is List<object> groupRow)
                    ScrollTo(groupRow, group, position, animated);
                else if (entry is List<object> row && row.Contains(item))
                    ScrollTo(row, position, animated);
                else continue;
                return;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsGroupingEnabled) || propertyName == nameof(Width) && ColumnCount() != _columns)
                Refresh();
        }

        int ColumnCount() => Math.Max(1, FlowColumnCount ?? (Width > 0 && FlowColumnMinWidth > 0 ? (int)(Width / FlowColumnMinWidth) : 1));

        void Refresh()
        {
            foreach (var observed in _observed)
                observed.CollectionChanged -= OnCollectionChanged;
            _observed.Clear();
            _columns = ColumnCount();
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            Observe(FlowItemsSource);
            if (IsGroupingEnabled && items.All(i => i is IEnumerable && !(i is string)))
                ItemsSource = items.Select(g => Group(g, ((IEnumerable)Observe(g)).Cast<object>())).ToList();
            else
                ItemsSource = IsGroupingEnabled ? (IEnumerable)new[] { Group(null, items) } : Rows(items);
        }

        object Observe(object collection)
        {
            if (collection is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += OnCollectionChanged;
                _observed.Add(observable);
            }
            return collection;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        FlowGroup Group(object key, IEnumerable<object> items)
        {
            var group = new FlowGroup(key);
            group.AddRange(Rows(items));
            return group;
        }

        List<List<object>> Rows(IEnumerable<object> items) =>
            items.Select((item, index) => (item, index)).GroupBy(p => p.index / _columns, p => p.item).Select(r => r.ToList()).ToList();

        class RowCell : ViewCell
        {
            readonly FlowListView _list;

            public RowCell(FlowListView list) { _list = list; }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var grid = new Grid { ColumnSpacing = 0 };
                for (var i = 0; i < _list._columns; i++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                var column = 0;
                foreach (var item in BindingContext as List<object> ?? new List<object>())
                {
                    var template = _list.FlowColumnTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, _list) : _list.FlowColumnTemplate;
                    var content = template?.CreateContent();
                    if ((content as View ?? (content as ViewCell)?.View) is View view)
                    {
                        view.BindingContext = item;
                        Grid.SetColumn(view, column);
                        grid.Children.Add(view);
                    }
                    column++;
                }
                View = grid;
            }
        }
    }
}

namespace Xamarin.Forms
{
    // XamlC matches this by name (XF's own is internal): it lets XAML pass CachingStrategy="…" to a ctor parameter.
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name) { }
    }
}
