/*
 * Map label repository bound to the data database that relies entirely on its base class for
 * operations.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Repositories
{
    public class MapLabelDatabaseRepository : BaseDatabaseRepository<MapLabel>, IMapLabelDatabaseRepository
    {
        public MapLabelDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
        {
        }
    }
}
