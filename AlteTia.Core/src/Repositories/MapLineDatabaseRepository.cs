/*
 * Reads map lines, keeping only those whose Mode contains the active mode from app settings. If a
 * current map has been set through SetCurrentMap, each kept line's Color is replaced by the color
 * of the first MapLineColor row with the same Type and that map.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;

#endregion

namespace AlteTia.Core.Repositories
{
    public class MapLineDatabaseRepository : BaseDataDatabaseRepository<MapLine>, IMapLineDatabaseRepository
    {
        private readonly IAppSettings _settings;

        /// <summary>
        /// Null until SetCurrentMap is called. It stays set for every later read, and a null or
        /// empty value skips recoloring.
        /// </summary>
        private string _currentMap;

        public MapLineDatabaseRepository(IAppSettings settings, ISQLiteService sqliteService) : base(sqliteService)
        {
            _settings = settings;
        }
        public void SetCurrentMap(string map) => _currentMap = map;

        public override IEnumerable<MapLine> GetAll()
        {
            // Turned into an array so the Color assignments below change the same instances that
            // are returned.
            var lines = base.GetAll().Where(e => e.Mode.Contains(_settings.ActiveMode)).ToArray();

            if (!string.IsNullOrEmpty(_currentMap))
            {
                var lineColors = GetAlternativeType<MapLineColor>().ToArray();

                foreach (var line in lines)
                {
                    if (lineColors.Any(c => c.Type == line.Type && c.Map == _currentMap))
                    {
                        // Color is changed in place on the loaded objects. Lines with no matching
                        // color row keep their stored color.
                        line.Color = lineColors.First(c => c.Type == line.Type && c.Map == _currentMap).Color;
                    }
                }
            }

            return lines;
        }
        /// <summary>
        /// Mirrors GetAll, including the in-place recoloring, so the two must be changed together.
        /// </summary>
        public override async Task<IEnumerable<MapLine>> GetAllAsync()
        {
            var all = await base.GetAllAsync().ConfigureAwait(false);
            var lines = all.Where(e => e.Mode.Contains(_settings.ActiveMode)).ToArray();

            if (!string.IsNullOrEmpty(_currentMap))
            {
                var lineColors = (await GetAlternativeTypeAsync<MapLineColor>().ConfigureAwait(false)).ToArray();

                foreach (var line in lines)
                {
                    if (lineColors.Any(c => c.Type == line.Type && c.Map == _currentMap))
                    {
                        line.Color = lineColors.First(c => c.Type == line.Type && c.Map == _currentMap).Color;
                    }
                }
            }

            return lines;
        }
    }
}
