using System.Windows.Input;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// FlowListView that also carries the page's search text and search command.
    /// </summary>
    public class ExtendedFlowListView : FlowListView
    {
        public static readonly BindableProperty FilterProperty = BindableProperty.Create(nameof(Filter), typeof(string), typeof(ExtendedFlowListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(ExtendedFlowListView));

        public ExtendedFlowListView()
        {
        }

        public ExtendedFlowListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }

        public string Filter
        {
            get => (string)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }
    }
}
