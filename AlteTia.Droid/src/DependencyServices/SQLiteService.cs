/*
 * Hands out SQLite connections for the app's data database and for per-map .mbtiles files, cached
 * by file path. The cache is one static dictionary shared by every instance, so a path opened
 * anywhere is reused everywhere until CloseAllConnections, DeleteDatabase or Dispose removes it.
 * GetDatabasePath builds every path, and the synchronous GetConnection is taken from the cached
 * async connection.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using AlteTia.Core.DependencyServices;
using SQLite;

namespace AlteTia.Droid.DependencyServices
{
    public class SQLiteService : ISQLiteService, IDisposable
    {
        /// <summary>
        /// Keyed by full file path, so the same file maps to one entry whichever Database value or
        /// map name led to it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SQLiteAsyncConnection> _connections;

        static SQLiteService()
        {
            _connections = new ConcurrentDictionary<string, SQLiteAsyncConnection>();
        }

        public SQLiteConnection GetConnection(Database database, string map = null)
        {
            // Returns the synchronous connection behind the cached async one, so sync and async
            // callers use the same cache entry.
            return GetAsyncConnection(database, map).GetConnection();
        }

        public SQLiteAsyncConnection GetAsyncConnection(Database database, string map = null)
        {
            var path = GetDatabasePath(database, map);

            // The first connection stored for a path is the one every later call returns.
            return _connections.GetOrAdd(path, new SQLiteAsyncConnection(path, true));
        }

        public void CloseAllConnections()
        {
            // Closes every cached connection, then empties the cache, which affects all instances.
            foreach (var connection in _connections.Select(c => c.Value.GetConnection()))
            {
                connection.Close();
                connection.Dispose();
            }
            _connections.Clear();
        }

        public bool DatabaseExists(Database database, string map = null)
        {
            return File.Exists(GetDatabasePath(database, map));
        }

        public void DeleteDatabase(Database database, string map = null)
        {
            // MapDirectory deletes every .mbtiles file directly inside the Documents folder. The
            // map argument is ignored. A deleted file's cached connection is closed and dropped,
            // so the next request opens the file that replaces it.
            if (database == Database.MapDirectory)
            {
                foreach (var filePath in Directory.GetFiles(GetDatabasePath(database), "*.mbtiles"))
                {
                    if (_connections.TryRemove(filePath, out var connection))
                        connection.CloseAsync().Wait();
                    File.Delete(filePath);
                }

                return;
            }

            // The cached connection is closed before the file is deleted, so no open connection
            // points at the removed file.
            if (_connections.TryRemove(GetDatabasePath(database, map), out var cached))
                cached.CloseAsync().Wait();
            if (DatabaseExists(database, map))
                File.Delete(GetDatabasePath(database, map));
        }

        public string GetDatabasePath(Database database, string map = null)
        {
            // A Map request without a map name throws ArgumentException; a Database value not
            // listed below gives an empty path.
            if (database == Database.Map && string.IsNullOrEmpty(map))
                throw new ArgumentException("Map parameter is required when using database type 'Map'!", nameof(map));

            var path = string.Empty;
            switch (database)
            {
                case Database.Data:
                    path = FileAccessHelper.GetLocalFilePath("data.db3");
                    break;
                case Database.Map:
                    // E.g. map "alps" gives the file alps.mbtiles in the Documents folder.
                    path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), $"{ map }.mbtiles");
                    break;
                case Database.MapDirectory:
                    path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                    break;
            }

            return path;
        }

        /// <summary>
        /// Empties the shared cache, so disposing one instance closes connections that other
        /// instances also use.
        /// </summary>
        public void Dispose()
        {
            CloseAllConnections();
        }
    }
}
