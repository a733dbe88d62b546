using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// A named map region. Polygon is "x,y;x,y;..." in map coordinates (x = longitude, y = latitude),
    /// invariant culture.
    /// </summary>
    [Table("region_filter")]
    public class RegionFilter : BaseModel
    {
        [Column("key")]
        public string Key { get; set; }

        [Column("polygon")]
        public string Polygon { get; set; }

        [Ignore]
        public IEnumerable<Mapsui.Geometries.Point> PolygonPoints => (Polygon ?? string.Empty)
            .Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(','))
            .Select(c => new Mapsui.Geometries.Point(double.Parse(c[0], CultureInfo.InvariantCulture), double.Parse(c[1], CultureInfo.InvariantCulture)))
            .ToList();
    }
}
