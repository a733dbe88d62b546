// Stand-in for Mapsui 2 viewport, navigator and Mapsui.UI.Forms.MapControl: a Xamarin.Forms view that keeps the
// viewport, moves it when navigated and hit-tests point features; nothing is drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.UI;

namespace Mapsui
{
    public interface IReadOnlyViewport
    {
        Point Center { get; }
        double Resolution { get; }
        event PropertyChangedEventHandler ViewportChanged;
        Point ScreenToWorld(Point screenPosition);
    }

    public interface INavigator
    {
        void NavigateTo(Point center, double resolution);
        void ZoomTo(double resolution);
    }

    public class Viewport : IReadOnlyViewport, INavigator
    {
        public Point Center { get; private set; } = new Point(0, 0);
        public double Resolution { get; private set; }
        public double Width { get; internal set; }
        public double Height { get; internal set; }
        public event PropertyChangedEventHandler ViewportChanged;

        /// <summary>Screen y runs down, world y up; the screen centre is the world centre.</summary>
        public Point ScreenToWorld(Point screenPosition) =>
            new Point(Center.X + (screenPosition.X - Width / 2) * Resolution, Center.Y - (screenPosition.Y - Height / 2) * Resolution);

        public void NavigateTo(Point center, double resolution)
        {
            if (center.X != Center.X || center.Y != Center.Y)
            {
                Center = new Point(center.X, center.Y);
                ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Center)));
            }
            ZoomTo(resolution);
        }

        public void ZoomTo(double resolution)
        {
            if (resolution == Resolution)
                return;
            Resolution = resolution;
            ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Resolution)));
        }
    }
}

namespace Mapsui.UI
{
    public class TappedEventArgs : EventArgs
    {
        public Point ScreenPosition { get; }
    }

    public class MapInfoRecord
    {
        public IFeature Feature { get; set; }
    }

    public class MapInfo
    {
        public IEnumerable<MapInfoRecord> MapInfoRecords { get; set; }
    }
}

namespace Mapsui.UI.Forms
{
    public class MapControl : Xamarin.Forms.View
    {
        /// <summary>Symbols count as this many screen pixels wide when hit-tested.</summary>
        const double SymbolSize = 32;
        readonly Viewport _viewport = new Viewport();

        public static bool UseGPU { get; set; }

        public Map Map { get; } = new Map();
        public IReadOnlyViewport Viewport => _viewport;
        public INavigator Navigator => _viewport;

        /// <summary>Nothing is tapped headless: these never fire.</summary>
        public event EventHandler<TappedEventArgs> SingleTap, DoubleTap, LongTap;

        /// <summary>Features with a point geometry in visible map-info layers within margin (+ half a symbol) of the position.</summary>
        public MapInfo GetMapInfo(Point screenPosition, int margin = 0)
        {
            var world = Viewport.ScreenToWorld(screenPosition);
            var reach = (margin + SymbolSize / 2) * Viewport.Resolution;
            return new MapInfo
            {
                MapInfoRecords = Map.Layers.OfType<MemoryLayer>()
                    .Where(l => l.IsMapInfoLayer && l.MinVisible <= Viewport.Resolution && Viewport.Resolution <= l.MaxVisible)
                    .SelectMany(l => (l.DataSource as MemoryProvider)?.Features ?? new IFeature[0])
                    .Where(f => f.Geometry is Point p && Math.Abs(p.X - world.X) <= reach && Math.Abs(p.Y - world.Y) <= reach)
                    .Select(f => new MapInfoRecord { Feature = f })
                    .ToList()
            };
        }

        /// <summary>The viewport starts at the map's first Home (on the device once the control has a size; nothing is laid out here).</summary>
        public MapControl() => Map.HomeSet += () => { if (_viewport.Resolution == 0) Map.Home?.Invoke(Navigator); };

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _viewport.Width = width;
            _viewport.Height = height;
        }
    }
}
