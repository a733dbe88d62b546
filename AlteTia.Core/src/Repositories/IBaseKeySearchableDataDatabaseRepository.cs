/*
 * Adds synchronous and asynchronous lookup by string key to a database repository of TPrimary.
 */
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories {
    public interface IBaseKeySearchableDataDatabaseRepository<TPrimary> : IDatabaseRepository<TPrimary> {
        TPrimary GetByKey(string key);
        Task<TPrimary> GetByKeyAsync(string key);
    }
}
