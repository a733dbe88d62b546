/*
 * Loads maps and overrides each map's Color with the colour defined for the currently selected app
 * theme. A map keeps its stored colour when no theme row matches. Download tags are derived from
 * that same themed list.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class MapDatabaseRepository : BaseDataDatabaseRepository<Map>, IMapDatabaseRepository
    {
        private readonly IAppSettings _settings;

        public string OverworldTypeKey => "Overworld";
        public string DungeonTypeKey => "Dungeon";

        public MapDatabaseRepository(IAppSettings settings, ISQLiteService sqliteService) : base(sqliteService)
        {
            _settings = settings;
        }

        public override IEnumerable<Map> GetAll()
        {
            var maps = base.GetAll().ToArray();
            var themeColors = GetAlternativeType<MapThemeColor>().ToArray();

            foreach (var map in maps)
            {
                // A theme row applies when its Map equals the map's Key and its Theme equals the
                // string form of SelectedAppTheme. When several rows match, the first one wins.
                if (themeColors.Any(c => c.Map == map.Key && c.Theme == _settings.SelectedAppTheme.ToString()))
                    map.Color = themeColors.First(c => c.Map == map.Key && c.Theme == _settings.SelectedAppTheme.ToString()).Color;
            }

            return maps;
        }

        public override async Task<IEnumerable<Map>> GetAllAsync()
        {
            var maps = (await base.GetAllAsync().ConfigureAwait(false)).ToArray();
            var themeColors = (await GetAlternativeTypeAsync<MapThemeColor>().ConfigureAwait(false)).ToArray();
            
            foreach (var map in maps)
            {
                if (themeColors.Any(c => c.Map == map.Key && c.Theme == _settings.SelectedAppTheme.ToString()))
                    map.Color = themeColors.First(c => c.Map == map.Key && c.Theme == _settings.SelectedAppTheme.ToString()).Color;
            }

            return maps;
        }

        public IEnumerable<string> GetAllDownloadTags()
        {
            // Yields the distinct Tag values across all maps, so two maps sharing a tag give one
            // entry. It goes through the overridden GetAll, so the theme lookup runs as well.
            return GetAll().Select(m => m.Tag).Distinct();
        }

        public async Task<IEnumerable<string>> GetAllDownloadTagsAsync()
        {
            var data = await GetAllAsync().ConfigureAwait(false);
            return data.Select(m => m.Tag).Distinct();
        }
    }
}
