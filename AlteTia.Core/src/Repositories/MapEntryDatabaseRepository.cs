/*
 * Merges map entries from the database with user-made markers, which are kept as a JSON array in
 * the UserMarkers setting, and filters the merged list to the active mode. Markers are added,
 * replaced and removed by rewriting that whole setting. Every read deserialises the setting again,
 * so no copy is held between calls.
 */
using Newtonsoft.Json;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class MapEntryDatabaseRepository : BaseDataDatabaseRepository<MapEntry>, IMapEntryDatabaseRepository
    {
        private readonly IAppSettings _settings;

        public MapEntryDatabaseRepository(IAppSettings settings, ISQLiteService sqliteService) : base(sqliteService)
        {
            _settings = settings;
        }

        public override IEnumerable<MapEntry> GetAll()
        {
            return GetAllUnfiltered().Where(e => e.Mode.Contains(_settings.ActiveMode));
        }

        public IEnumerable<MapEntry> GetAllUnfiltered()
        {
            var entriesList = base.GetAll().ToList();

            // User markers are appended after the database rows and go through the same mode
            // filter in GetAll. ClearIsDirty is called on all entries so freshly loaded ones start
            // unmodified.
            entriesList.AddRange(GetUserEntries());
            foreach (var entry in entriesList)
                entry.ClearIsDirty();

            return entriesList;
        }

        public override async Task<IEnumerable<MapEntry>> GetAllAsync()
        {
            var data = await GetAllUnfilteredAsync().ConfigureAwait(false);
            return data.Where(e => e.Mode.Contains(_settings.ActiveMode));
        }

        public async Task<IEnumerable<MapEntry>> GetAllUnfilteredAsync()
        {
            var data = await base.GetAllAsync().ConfigureAwait(false);
            var entriesList = data.ToList();
            
            entriesList.AddRange(GetUserEntries());
            foreach (var entry in entriesList)
                entry.ClearIsDirty();

            return entriesList;
        }

        public void StoreUserEntry(MapEntry entry)
        {
            var entriesList = GetUserEntries().ToList();
            // Removing by Key before adding makes this an upsert: storing key b into [a, b] gives
            // [a, b] with the new b at the end.
            entriesList.RemoveAll(e => e.Key == entry.Key);
            entriesList.Add(entry);
            _settings.UserMarkers = JsonConvert.SerializeObject(entriesList.ToArray());
        }

        public void RemoveUserEntry(MapEntry entry)
        {
            var entriesList = GetUserEntries().ToList();
            // Removes every marker with this Key. A key that is not present still rewrites the
            // setting, with the same list.
            entriesList.RemoveAll(e => e.Key == entry.Key);
            _settings.UserMarkers = JsonConvert.SerializeObject(entriesList.ToArray());
        }
        
        public IEnumerable<MapEntry> GetUserEntries()
        {
            var entries = JsonConvert.DeserializeObject<MapEntry[]>(_settings.UserMarkers);

            foreach (var entry in entries)
                entry.ClearIsDirty();

            return entries;
        }
    }
}
