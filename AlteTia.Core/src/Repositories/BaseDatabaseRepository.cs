/*
 * Generic SQLite repository base: every operation asks the ISQLiteService for a connection to the
 * database chosen by the Database value given at construction, and the async members mirror the
 * sync ones through an async connection. The constructor creates the table for T unless the target
 * is the Data or Map database. Filtering happens in memory after the whole table is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using SQLite;

namespace AlteTia.Core.Repositories
{ 
    /// <summary>
    /// T must derive from BaseModel, whose ID is the key used by Delete, and needs a parameterless
    /// constructor so sqlite-net can build rows.
    /// </summary>
    public abstract class BaseDatabaseRepository<T> : IDatabaseRepository<T> where T : BaseModel, new()
    {
		#region Variables
        private readonly ISQLiteService _sqliteService;
        /// <summary>
        /// Chooses which database the service hands out connections for.
        /// </summary>
        private readonly Database _database;
		#endregion

		#region Constructors
        protected BaseDatabaseRepository(ISQLiteService sqliteService, Database database)
        {
            _sqliteService = sqliteService;
            _database = database;

            // The shipped Data database and Map databases skip CreateTable here, so repositories
            // over them rely on the table already existing.
            if (database == Database.Data || database == Database.Map)
                return;

            // sqlite-net creates the table for T if it does not exist yet.
            GetConnection().CreateTable<T>();
        }
        #endregion

        #region Methods
        public virtual T GetByID(int id)
        {
            // sqlite-net Get throws when no row has this primary key.
            return GetConnection().Get<T>(id);
        }

        public virtual IEnumerable<T> GetAll()
        {
            // T must carry a [Table] attribute, otherwise GetCustomAttribute returns null and
            // reading Name throws.
            var tableName = typeof(T).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;

            return GetConnection().Query<T>($@"SELECT * FROM {tableName}");
        }

        public virtual IEnumerable<T> GetFiltered(Func<T, bool> filter)
        {
            // The delegate cannot be turned into SQL, so every row is read first and then tested
            // one by one.
            return GetAll().Where(filter);
        }

        public virtual T GetFilteredFirst(Func<T, bool> filter)
        {
            // Returns null when no row matches.
            return GetAll().Where(filter).FirstOrDefault();
        }

        public virtual int GetEntryCount()
        {
            return GetConnection().Table<T>().Count();
        }

        public virtual int Insert(T item)
        {
            return GetConnection().Insert(item);
        }

        public virtual int Update(T item)
        {
            return GetConnection().Update(item);
        }

        public virtual int Delete(T item)
        {
            // Deletes by primary key, so only item.ID has to be set.
            return GetConnection().Delete<T>(item.ID);
        }

        public virtual int DeleteAll()
        {
            return GetConnection().DeleteAll<T>();
        }
        #endregion
        
        #region Async
        public virtual async Task<T> GetByIDAsync(int id)
        {
            return await GetAsyncConnection().GetAsync<T>(id).ConfigureAwait(false);
        }

        public virtual async Task<IEnumerable<T>> GetAllAsync()
        {
            var tableName = typeof(T).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;

            return await GetAsyncConnection().QueryAsync<T>($@"SELECT * FROM {tableName}").ConfigureAwait(false);
        }

        public virtual async Task<IEnumerable<T>> GetFilteredAsync(Func<T, bool> filter)
        {
            // Loads the whole table before filtering, like GetFiltered.
            return (await GetAllAsync().ConfigureAwait(false)).Where(filter);
        }

        public virtual async Task<T> GetFilteredFirstAsync(Func<T, bool> filter)
        {
            return (await GetAllAsync().ConfigureAwait(false)).Where(filter).FirstOrDefault();
        }

        public virtual async Task<int> InsertAsync(T item)
        {
            return await GetAsyncConnection().InsertAsync(item).ConfigureAwait(false);
        }

        public virtual async Task<int> UpdateAsync(T item)
        {
            return await GetAsyncConnection().UpdateAsync(item).ConfigureAwait(false);
        }

        public virtual async Task<int> DeleteAsync(T item)
        {
            return await GetAsyncConnection().DeleteAsync(item).ConfigureAwait(false);
        }
		#endregion

		#region Helper
        protected virtual SQLiteConnection GetConnection()
        {
            // Every repository call fetches its connection here, so overriding this redirects all
            // synchronous operations.
            return _sqliteService.GetConnection(_database, null);
        }

        protected virtual SQLiteAsyncConnection GetAsyncConnection()
        {
            return _sqliteService.GetAsyncConnection(_database, null);
        }

        #endregion
    }
}
