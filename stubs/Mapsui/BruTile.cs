// Stand-in for BruTile + BruTile.MbTiles: an .mbtiles file (SQLite with a metadata table) gives the map its
// resolutions from the zoom levels of its tiles, in spherical mercator; tiles are never read.
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace BruTile
{
    public interface ITileSource
    {
        IReadOnlyList<double> Resolutions { get; }
    }
}

namespace BruTile.MbTiles
{
    public class MbTilesTileSource : ITileSource
    {
        public MbTilesTileSource(SQLiteConnectionString connectionString)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.ExecuteScalar<int>("SELECT count(*) FROM metadata");
                Resolutions = connection.QueryScalars<int>("SELECT DISTINCT zoom_level FROM tiles ORDER BY zoom_level")
                    .Select(z => 2 * Math.PI * 6378137 / 256 / Math.Pow(2, z)).ToList();
            }
        }

        public IReadOnlyList<double> Resolutions { get; }
    }
}
