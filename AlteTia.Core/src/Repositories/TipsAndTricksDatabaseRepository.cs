/*
 * Provides a database repository for TipsAndTricks records, adding no members beyond what the
 * generic base class supplies.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Repositories
{
    public class TipsAndTricksDatabaseRepository : BaseDataDatabaseRepository<TipsAndTricks>, ITipsAndTricksDatabaseRepository
    {
        /// <summary>
        /// Only passes the SQLite service to the base constructor.
        /// </summary>
        public TipsAndTricksDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {

        }
    }
}
