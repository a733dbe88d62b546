/*
 * Loads every row of a searchable type once and lets the subclass enrich the list through
 * SetupData or SetupDataAsync. The list is then kept in a static cache, and key lookups are
 * answered from it. Both GetAll paths fill the same cache, so whichever runs first decides what
 * later calls see.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public abstract class BaseKeySearchableDataDatabaseRepository<TPrimary> : BaseDataDatabaseRepository<TPrimary>,
        IBaseKeySearchableDataDatabaseRepository<TPrimary>
        where TPrimary: SearchableDefaultBaseModel, new()
    {
        /// <summary>
        /// Static in a generic class, so there is one cache per closed TPrimary type, shared by
        /// every instance. A null or empty list counts as not loaded, so an empty table is queried
        /// again on each call.
        /// </summary>
        private static IList<TPrimary> _cache = null;

        protected abstract void SetupData(List<TPrimary> data);
        protected abstract Task SetupDataAsync(List<TPrimary> data);
        
        protected BaseKeySearchableDataDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }

        public override IEnumerable<TPrimary> GetAll()
        {
            if (_cache != null && _cache.Any())
                return _cache;

            var data = base.GetAll().ToList();
            
            SetupData(data);

            _cache = data;

            return data;
        }

        public override async Task<IEnumerable<TPrimary>> GetAllAsync()
        {
            if (_cache != null && _cache.Any()) 
                return _cache;

            var result = await base.GetAllAsync().ConfigureAwait(false);
            var data = result.ToList();

            await SetupDataAsync(data).ConfigureAwait(false);

            _cache = data;

            return data;
        }
        
        public TPrimary GetByKey(string key)
        {
            // Scans the cached list in order and returns null when no entry has this key.
            return GetAll().FirstOrDefault(a => a.Key == key);
        }

        public async Task<TPrimary> GetByKeyAsync(string key)
        {
            var all = await GetAllAsync().ConfigureAwait(false);
            return all.FirstOrDefault(q => q.Key == key);
        }
    }
}
