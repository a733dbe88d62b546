// Stand-in for Mapsui 2 (Map, layers, providers, styles): everything is kept in memory, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BruTile;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Styles;

namespace Mapsui
{
    public class Map
    {
        public Color BackColor { get; set; } = new Color(255, 255, 255, 255);
        public bool RotationLock { get; set; }
        public LayerCollection Layers { get; } = new LayerCollection();
        Action<INavigator> _home;

        public Action<INavigator> Home { get => _home; set { _home = value; HomeSet?.Invoke(); } }

        internal event Action HomeSet;

        /// <summary>Those of the first tile layer, as its tile source gives them.</summary>
        public IReadOnlyList<double> Resolutions => Layers.OfType<TileLayer>().FirstOrDefault()?.TileSource.Resolutions ?? new double[0];
    }
}

namespace Mapsui.Providers
{
    public interface IProvider { }

    public interface IFeature
    {
        IGeometry Geometry { get; }
        object this[string key] { get; set; }
    }

    public class Feature : IFeature
    {
        readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public IGeometry Geometry { get; set; }
        public ICollection<IStyle> Styles { get; set; } = new List<IStyle>();
        public object this[string key] { get => _fields.TryGetValue(key, out var value) ? value : null; set => _fields[key] = value; }
    }

    public class Features : List<IFeature> { }

    public class MemoryProvider : IProvider
    {
        public MemoryProvider(IEnumerable<IFeature> features) { Features = features.ToList(); }

        public MemoryProvider(IFeature feature) : this(new[] { feature }) { }

        public IReadOnlyList<IFeature> Features { get; }
    }
}

namespace Mapsui.Layers
{
    public interface ILayer
    {
        string Name { get; set; }
        void DataHasChanged();
    }

    public class MemoryLayer : ILayer
    {
        public MemoryLayer(string layerName) { Name = layerName; }

        public string Name { get; set; }
        public Providers.IProvider DataSource { get; set; }
        public IStyle Style { get; set; }
        public bool IsMapInfoLayer { get; set; }
        public double MinVisible { get; set; }
        public double MaxVisible { get; set; } = double.MaxValue;

        /// <summary>
        /// This does nothing, whereas a Mapsui layer refreshes its data and asks for a redraw.
        /// </summary>
        public void DataHasChanged() { }
    }

    public class TileLayer : ILayer
    {
        public TileLayer(ITileSource tileSource) { TileSource = tileSource; }

        public ITileSource TileSource { get; }
        public string Name { get; set; }
        public object Attribution { get; set; }

        public void DataHasChanged() { }
    }

    public class LayerCollection : IEnumerable<ILayer>
    {
        readonly List<ILayer> _layers = new List<ILayer>();

        /// <summary>
        /// Clear, Add, Insert and Modify only change the list here, whereas Mapsui's
        /// LayerCollection also raises events for the layers it adds and removes.
        /// </summary>
        public void Clear() => _layers.Clear();
        public void Add(ILayer layer) => _layers.Add(layer);
        public void Insert(int index, ILayer layer) => _layers.Insert(index, layer);

        public void Modify(IEnumerable<ILayer> layersToRemove, IEnumerable<ILayer> layersToAdd)
        {
            foreach (var layer in layersToRemove.ToList())
                _layers.Remove(layer);
            _layers.AddRange(layersToAdd);
        }

        public IEnumerator<ILayer> GetEnumerator() => _layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Mapsui.Styles
{
    public interface IStyle { }

    public class Color
    {
        public Color(int r, int g, int b, int a = 255) { R = r; G = g; B = b; A = a; }

        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }

        /// <summary>Hex ("#rgb", "#rrggbb", "#aarrggbb") or a colour name, read as Xamarin.Forms reads them.</summary>
        public static Color FromString(string color)
        {
            var c = (Xamarin.Forms.Color)new Xamarin.Forms.ColorTypeConverter().ConvertFromInvariantString(color);
            return new Color((int)Math.Round(c.R * 255), (int)Math.Round(c.G * 255), (int)Math.Round(c.B * 255), (int)Math.Round(c.A * 255));
        }
    }

    public class Brush { }

    public enum PenStyle { Solid }

    public class Pen
    {
        public Pen() { }

        public Pen(Color color, double width) { Color = color; Width = width; }

        public Color Color { get; set; }
        public double Width { get; set; } = 1;
        public PenStyle PenStyle { get; set; }
    }

    public class Offset
    {
        /// <summary>
        /// The x and y are dropped here, whereas Mapsui's Offset keeps them as X and Y.
        /// </summary>
        public Offset(double x, double y) { }
    }

    public class Font
    {
        public double Size { get; set; } = 10;
    }

    public class VectorStyle : IStyle
    {
        /// <summary>
        /// Fill and Outline start null here and Line starts as a pen with no colour, whereas
        /// Mapsui's VectorStyle starts with a white fill, a grey outline and a black line.
        /// </summary>
        public Brush Fill { get; set; }
        public Pen Outline { get; set; }
        public Pen Line { get; set; } = new Pen();
    }

    public class SymbolStyle : IStyle
    {
        public int BitmapId { get; set; } = -1;
        public double SymbolScale { get; set; } = 1;
        public Offset SymbolOffset { get; set; } = new Offset(0, 0);
    }

    public class LabelStyle : IStyle
    {
        public enum HorizontalAlignmentEnum { Center }

        public string Text { get; set; }
        public Font Font { get; set; } = new Font();
        public Color ForeColor { get; set; }
        public Brush BackColor { get; set; }
        public Pen Halo { get; set; }
        public HorizontalAlignmentEnum HorizontalAlignment { get; set; }
    }

    /// <summary>Hands out ids; nothing is drawn, so the bitmaps are not kept.</summary>
    public class BitmapRegistry
    {
        int _count;

        public static BitmapRegistry Instance { get; } = new BitmapRegistry();

        public int Register(object bitmapData) => System.Threading.Interlocked.Increment(ref _count) - 1;
    }
}

// Namespaces the code imports without using anything from them.
namespace Mapsui.Projection { static class Empty { } }
namespace Mapsui.Rendering { static class Empty { } }
namespace Mapsui.Utilities { static class Empty { } }
namespace Mapsui.Widgets.ScaleBar { static class Empty { } }
