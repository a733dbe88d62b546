/*
 * Read-only contract shared by the table repositories: all rows, filtered reads and a row count,
 * each synchronous or async.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    /// <summary>
    /// Store for the rows of one table.
    /// </summary>
    public interface IDatabaseRepository<T>
    {
        IEnumerable<T> GetAll();
        /// <summary>
        /// The filters are plain delegates, so they can only be applied to rows already loaded as
        /// objects.
        /// </summary>
        T GetFilteredFirst(Func<T, bool> filter);
        int GetEntryCount();
        Task<IEnumerable<T>> GetAllAsync();
        Task<IEnumerable<T>> GetFilteredAsync(Func<T, bool> filter);
        Task<T> GetFilteredFirstAsync(Func<T, bool> filter);
    }
}
