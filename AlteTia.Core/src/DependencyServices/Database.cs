/*
 * Selects which database the ISQLiteService methods open, check, locate or delete.
 */
namespace AlteTia.Core.DependencyServices {
    public enum Database {
        Data, Map, MapDirectory
    }
}
