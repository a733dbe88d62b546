/*
 * Reads image entries from the data database and adds single-row lookups by predicate, either for
 * ImageEntry or for any table type T.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class ImageDatabaseRepository : BaseDatabaseRepository<ImageEntry>, IImageDatabaseRepository
    {
        public ImageDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
        {
        }

        public virtual ImageEntry GetFirstMatchingEntry(Expression<System.Func<ImageEntry, bool>> predExpr)
        {
            return GetFirstMatchingEntry<ImageEntry>(predExpr);
        }

        public virtual T GetFirstMatchingEntry<T>(Expression<System.Func<T, bool>> predExpr) where T : class, new()
        {
            // The predicate is an expression tree rather than a delegate, so the SQLite query
            // layer can apply it to the table. Returns null when the table query is null or no row
            // matches.
            return GetConnection().Table<T>()?.FirstOrDefault(predExpr);
        }

        public virtual async Task<ImageEntry> GetFirstMatchingEntryAsync(Expression<System.Func<ImageEntry, bool>> predExpr)
        {
            var table = GetAsyncConnection().Table<ImageEntry>();
            if (table != null)
                return await table.FirstOrDefaultAsync(predExpr).ConfigureAwait(false);

            return null;
        }
    }
}
