using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using SQLite;

namespace AlteTia.Core.Helpers
{
    public static class ChecklistHelper
    {
        /// <summary>
        /// Returns the entries of the active mode (user markers included) with their done flags from
        /// the progress, and per display group, in GroupOrder, the entries of the group's types in
        /// type order, limited to entries whose filter_by column (or property) equals filter_value.
        /// With combine_keys a type lists each key once.
        /// </summary>
        public static async Task<(MapEntry[], Dictionary<CollectableGroupsDisplay, List<MapEntry>>)> PrepareChecklistContent(IAppSettings settings,
            IMapEntryDatabaseRepository mapEntryRepository, ICollectableGroupsDisplayDatabaseRepository displayRepository, ICollectableGroupsDatabaseRepository groupsRepository)
        {
            var entries = (await mapEntryRepository.GetAllAsync().ConfigureAwait(false)).ToArray();
            var progress = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, bool>>>(settings.Progress);
            var done = progress != null && progress.TryGetValue(settings.ActiveMode, out var d) ? d : new Dictionary<string, bool>();
            foreach (var entry in entries)
                entry.IsDone = done.TryGetValue(entry.Key, out var isDone) && isDone;

            var groups = (await groupsRepository.GetAllAsync().ConfigureAwait(false)).ToArray();
            var result = new Dictionary<CollectableGroupsDisplay, List<MapEntry>>();
            foreach (var display in (await displayRepository.GetAllAsync().ConfigureAwait(false)).OrderBy(g => g.GroupOrder))
            {
                var filter = string.IsNullOrEmpty(display.FilterBy) ? null : typeof(MapEntry).GetProperties().FirstOrDefault(p =>
                    string.Equals(p.Name, display.FilterBy, StringComparison.OrdinalIgnoreCase) || p.GetCustomAttribute<ColumnAttribute>()?.Name == display.FilterBy);
                result[display] = groups.Where(g => g.GroupKey == display.GroupKey)
                    .SelectMany(g =>
                    {
                        var typeEntries = entries.Where(e => e.Type == g.Type
                            && (filter == null || string.Equals(filter.GetValue(e)?.ToString(), display.FilterValue, StringComparison.OrdinalIgnoreCase)));
                        return g.CombineKeys ? typeEntries.GroupBy(e => e.Key).Select(k => k.First()) : typeEntries;
                    })
                    .ToList();
            }

            return (entries, result);
        }
    }
}
