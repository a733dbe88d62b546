// Stand-in for Mapsui.Geometries (Mapsui 2): points, lines and polygons; Polygon.Contains is a real point-in-polygon test.
using System.Collections.Generic;
using System.Linq;

namespace Mapsui.Geometries
{
    /// <summary>
    /// Points, lines and rings; in this stub a polygon holds only its exterior ring, whereas
    /// Mapsui's Polygon also carries interior rings.
    /// </summary>
    public interface IGeometry { }

    public class Point : IGeometry
    {
        public Point(double x, double y) { X = x; Y = y; }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class LineString : IGeometry
    {
        public LineString(IEnumerable<Point> vertices) { Vertices = vertices.ToList(); }

        public IList<Point> Vertices { get; }
    }

    public class LinearRing : LineString
    {
        public LinearRing(IEnumerable<Point> vertices) : base(vertices) { }
    }

    public class Polygon : IGeometry
    {
        public Polygon(LinearRing exteriorRing) { ExteriorRing = exteriorRing; }

        public LinearRing ExteriorRing { get; }

        /// <summary>Ray casting (even-odd rule) over the exterior ring; holes are not considered.</summary>
        public bool Contains(Point point)
        {
            var v = ExteriorRing.Vertices;
            var inside = false;
            for (int i = 0, j = v.Count - 1; i < v.Count; j = i++)
                if (v[i].Y > point.Y != v[j].Y > point.Y && point.X < (v[j].X - v[i].X) * (point.Y - v[i].Y) / (v[j].Y - v[i].Y) + v[i].X)
                    inside = !inside;
            return inside;
        }
    }
}
