/*
 * Opens sync or async SQLite connections and checks, deletes or locates database files, each
 * chosen by a Database value plus an optional map name.
 */
using SQLite;

namespace AlteTia.Core.DependencyServices {
    public interface ISQLiteService {
        SQLiteConnection GetConnection(Database database, string map = null);

        SQLiteAsyncConnection GetAsyncConnection(Database database, string map = null);

        void CloseAllConnections();

        bool DatabaseExists(Database database, string map = null);

        void DeleteDatabase(Database database, string map = null);

        string GetDatabasePath(Database database, string map = null);
    }
}
