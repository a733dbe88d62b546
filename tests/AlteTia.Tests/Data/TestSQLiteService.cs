/*
 * Gives tests an ISQLiteService whose data lives in one chosen folder. Only one connection is
 * kept: the first GetAsyncConnection call opens it and every later call reuses it, and
 * GetConnection hands out the synchronous connection behind it.
 */
using System.IO;
using AlteTia.Core.DependencyServices;
using SQLite;

namespace AlteTia.Tests.Data
{
    /// <summary>
    /// ISQLiteService for tests: the Data database is data.db3 in the given folder.
    /// </summary>
    public sealed class TestSQLiteService : ISQLiteService
    {
        private readonly string _folder;
        private SQLiteAsyncConnection _data;

        public TestSQLiteService(string folder) => _folder = folder;

        public SQLiteConnection GetConnection(Database database, string map = null) => GetAsyncConnection(database, map).GetConnection();

        /// <summary>
        /// The `??=` opens the connection once; the path used is the one for the database named in
        /// that first call.
        /// </summary>
        public SQLiteAsyncConnection GetAsyncConnection(Database database, string map = null) => _data ??= new SQLiteAsyncConnection(GetDatabasePath(database, map));

        public void CloseAllConnections() => _data?.CloseAsync().Wait();

        public bool DatabaseExists(Database database, string map = null) => File.Exists(GetDatabasePath(database, map));

        public void DeleteDatabase(Database database, string map = null) => File.Delete(GetDatabasePath(database, map));

        /// <summary>
        /// Data maps to data.db3; any other database uses the map name, so map "overworld" gives
        /// overworld.mbtiles.
        /// </summary>
        public string GetDatabasePath(Database database, string map = null) => Path.Combine(_folder, database == Database.Data ? "data.db3" : map + ".mbtiles");
    }
}
