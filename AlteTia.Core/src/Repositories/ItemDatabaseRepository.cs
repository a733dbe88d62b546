/*
 * Exposes item rows through the base data repository with no filtering or setup of its own.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;

namespace AlteTia.Core.Repositories
{
    public class ItemDatabaseRepository : BaseDataDatabaseRepository<Item>, IItemDatabaseRepository
    {
        public ItemDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }
    }
}
