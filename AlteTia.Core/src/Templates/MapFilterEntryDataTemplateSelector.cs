using AlteTia.Core.Model.Data;
using Xamarin.Forms;

namespace AlteTia.Core.Templates
{
    /// <summary>
    /// Picks the row of a map filter entry: the region filter, another special entry (a choice among
    /// its values) or a plain entry that is on or off.
    /// </summary>
    public class MapFilterEntryDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SpecialDataTemplate { get; set; }
        public DataTemplate RegionFilterDataTemplate { get; set; }
        public DataTemplate DefaultDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var entry = (MapFilterEntry)item;
            return !entry.IsSpecial ? DefaultDataTemplate : entry.Key == "region_filter" ? RegionFilterDataTemplate : SpecialDataTemplate;
        }
    }
}
