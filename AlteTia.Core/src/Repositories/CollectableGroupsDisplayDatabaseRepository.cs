/*
 * Reads CollectableGroupsDisplay rows from the data database using only the base repository's
 * behaviour, with no extra filtering.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;

namespace AlteTia.Core.Repositories
{
    public class CollectableGroupsDisplayDatabaseRepository : BaseDatabaseRepository<CollectableGroupsDisplay>, ICollectableGroupsDisplayDatabaseRepository
    {
        public CollectableGroupsDisplayDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data) { }
    }
}
