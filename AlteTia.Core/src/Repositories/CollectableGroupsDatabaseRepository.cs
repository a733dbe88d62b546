/*
 * Returns collectable group rows from the data database, sorted by GroupKey, then TypeOrder, then
 * Type, in both the sync and async paths.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class CollectableGroupsDatabaseRepository : BaseDatabaseRepository<CollectableGroups>, ICollectableGroupsDatabaseRepository
    {
        public CollectableGroupsDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data) { }

        public override IEnumerable<CollectableGroups> GetAll()
        {
            // The sort is deferred, so it runs each time the returned sequence is enumerated.
            return base.GetAll().OrderBy(c => c.GroupKey).ThenBy(c => c.TypeOrder).ThenBy(c => c.Type);
        }

        public override async Task<IEnumerable<CollectableGroups>> GetAllAsync()
        {
            var data = await base.GetAllAsync().ConfigureAwait(false);
            return data.OrderBy(c => c.GroupKey).ThenBy(c => c.TypeOrder).ThenBy(c => c.Type);
        }
    }
}
