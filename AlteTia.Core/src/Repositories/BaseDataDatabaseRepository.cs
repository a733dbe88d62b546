/*
 * Base for repositories over the shipped Data database. The constructor fixes the database to
 * Database.Data, and the helpers read whole tables of row types other than T through the
 * connections the base class provides. The combined variants run one full-table read per type, in
 * type-argument order, and return the lists as a tuple.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Repositories
{
    /// <summary>
    /// Repository over the shipped Data database that can also read other tables of it.
    /// </summary>
    public abstract class BaseDataDatabaseRepository<T> : BaseDatabaseRepository<T> where T : BaseModel, new()
    {
        protected BaseDataDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
        {
        }

        protected IEnumerable<TA> GetAlternativeType<TA>() where TA : new()
        {
            // Reads every row of TA's table into memory; an empty table gives an empty list, never
            // null.
            return GetConnection().Table<TA>().ToList();
        }

        protected async Task<IEnumerable<TA>> GetAlternativeTypeAsync<TA>() where TA : new()
        {
            // ConfigureAwait(false) lets the continuation run off the caller's context, so a
            // UI-thread caller is not needed to resume the read.
            return await GetAsyncConnection().Table<TA>().ToListAsync().ConfigureAwait(false);
        }

        protected (IEnumerable<T1>, IEnumerable<T2>) GetMultipleTypes<T1, T2>()
            where T1 : new() where T2 : new()
        {
            return (GetAlternativeType<T1>(), GetAlternativeType<T2>());
        }

        protected async Task<(IEnumerable<T1>, IEnumerable<T2>)> GetMultipleTypesAsync<T1, T2>()
            where T1 : new() where T2 : new()
        {
            // Tuple elements are evaluated left to right and each await finishes first, so the T2
            // query starts only after the T1 query has completed.
            return (await GetAlternativeTypeAsync<T1>().ConfigureAwait(false), await GetAlternativeTypeAsync<T2>().ConfigureAwait(false));
        }

        protected (IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>) GetMultipleTypes<T1, T2, T3, T4, T5>()
            where T1 : new() where T2 : new() where T3 : new() where T4 : new() where T5 : new()
        {
            return (GetAlternativeType<T1>(), GetAlternativeType<T2>(), GetAlternativeType<T3>(), GetAlternativeType<T4>(), GetAlternativeType<T5>());
        }

        protected async Task<(IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>)> GetMultipleTypesAsync<T1, T2, T3, T4, T5>()
            where T1 : new() where T2 : new() where T3 : new() where T4 : new() where T5 : new()
        {
            // As above, the five tables are read one after another from T1 to T5, not
            // concurrently.
            return (await GetAlternativeTypeAsync<T1>().ConfigureAwait(false), await GetAlternativeTypeAsync<T2>().ConfigureAwait(false),
                await GetAlternativeTypeAsync<T3>().ConfigureAwait(false), await GetAlternativeTypeAsync<T4>().ConfigureAwait(false),
                await GetAlternativeTypeAsync<T5>().ConfigureAwait(false));
        }
    }
}
