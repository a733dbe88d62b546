/*
 * Reads modes and picks one, either the default, which is the first row GetAll returns, or the one
 * whose key matches exactly.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

#endregion

namespace AlteTia.Core.Repositories
{
    public class ModeDatabaseRepository : BaseDataDatabaseRepository<Mode>, IModeDatabaseRepository
    {
        public ModeDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }

        /// <summary>
        /// First throws InvalidOperationException when there are no modes, while GetByKey returns
        /// null for an unknown key. The same holds for the async versions.
        /// </summary>
        public Mode GetDefault() => GetAll().First();
        public Mode GetByKey(string key) => GetAll().FirstOrDefault(m => m.Key == key);

        public async Task<Mode> GetDefaultAsync() => (await GetAllAsync().ConfigureAwait(false)).First();
        public async Task<Mode> GetByKeyAsync(string key) => (await GetAllAsync().ConfigureAwait(false)).FirstOrDefault(m => m.Key == key);
    }
}
