/*
 * Database repositories for region filters, speedrun categories, speedrun steps and statistic
 * mappings, each handing the SQLite service to the shared base class, plus a web repository that
 * fetches leaderboard entries. Step counting loads every stored step and filters them in memory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Resources;

namespace AlteTia.Core.Repositories
{
    public class RegionFilterDatabaseRepository : BaseDataDatabaseRepository<RegionFilter>, IRegionFilterDatabaseRepository
    {
        public RegionFilterDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public class SpeedrunCategoryDatabaseRepository : BaseDataDatabaseRepository<SpeedrunCategory>, ISpeedrunCategoryDatabaseRepository
    {
        public SpeedrunCategoryDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    public class SpeedrunStepDatabaseRepository : BaseDataDatabaseRepository<SpeedrunStep>, ISpeedrunStepDatabaseRepository
    {
        public SpeedrunStepDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }

        /// <summary>
        /// Counts the steps whose CategoryKey is one of categoryKeys: keys {"a","b"} over steps
        /// keyed a, a, c gives 2, and an empty array gives 0.
        /// </summary>
        public int StepCountForCategories(string[] categoryKeys) => GetAll().Count(s => categoryKeys.Contains(s.CategoryKey));
    }

    public class StatisticMappingDatabaseRepository : BaseDataDatabaseRepository<StatisticMapping>, IStatisticMappingDatabaseRepository
    {
        public StatisticMappingDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService) { }
    }

    /// <summary>
    /// Leaderboard entries from the speedrun server; a failed request throws.
    /// </summary>
    public class SpeedrunApiRepository : BaseWebRepository, ISpeedrunApiRepository
    {
        public async Task<IEnumerable<SpeedrunEntry>> GetEntriesAsync(SpeedrunCategory category)
        {
            // The category's GameID fills the format's first argument and its Key the second.
            // ConfigureAwait(false) lets the await resume off the caller's synchronization
            // context.
            return await GetAsync<List<SpeedrunEntry>>(string.Format(Metadata.SpeedrunEntriesUrl, category.GameID, category.Key)).ConfigureAwait(false);
        }
    }
}
