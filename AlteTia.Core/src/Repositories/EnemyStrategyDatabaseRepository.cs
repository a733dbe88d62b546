/*
 * Gives access to enemy strategy rows through the base data repository, adding no filtering,
 * ordering or setup of its own.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;

namespace AlteTia.Core.Repositories
{
    public class EnemyStrategyDatabaseRepository : BaseDataDatabaseRepository<EnemyStrategy>, IEnemyStrategyDatabaseRepository
    {
        public EnemyStrategyDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }
    }
}
