/*
 * A Xamarin.Forms map control built on Mapsui turns bound collections of entries, markers, labels
 * and lines into memory layers drawn above an MBTiles background tile layer. Assigning
 * MapCoreSetup clears every layer and installs the background at index 0. Replacing any of the
 * four collections reruns UpdateLayers, which swaps everything after index 0 for freshly generated
 * layers. RegisterEvents wires tap gestures either to reporting the tapped entries or to building
 * a new user entry through the bound commands, and wires viewport changes to ZoomChanged and to
 * the bound MapPosition. UnregisterEvents detaches them again using the recorded flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BruTile.MbTiles;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Rendering;
using Mapsui.Styles;
using Mapsui.UI;
using Mapsui.UI.Forms;
using Mapsui.Utilities;
using MvvmCross;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using AlteTia.Resources;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using BruTile;
using Color = Xamarin.Forms.Color;
using Point = Mapsui.Geometries.Point;
using TappedEventArgs = Mapsui.UI.TappedEventArgs;

namespace AlteTia.Core.Controls
{
    public class MapsuiMap : MapControl
    {
        /// <summary>
        /// Its change callback rebuilds the background tile layer and the home view from the new
        /// setup.
        /// </summary>
        public static readonly BindableProperty MapCoreSetupProperty = BindableProperty.Create(nameof(MapCoreSetup),
            typeof(MapCoreSetup), typeof(MapsuiMap), null, BindingMode.OneWay, null, OnMapCoreSetupChanged);

        /// <summary>
        /// The property has no change callback, so assigning a position does not move the map here.
        /// OnViewportChanged writes into the fields of the Position object already bound instead of
        /// assigning a new one.
        /// </summary>
        public static readonly BindableProperty MapPositionProperty = BindableProperty.Create(nameof(MapPosition),
            typeof(MapSettings.Position), typeof(MapsuiMap), null, BindingMode.TwoWay);

        /// <summary>
        /// Labels, markers, entries and lines share OnMapMarkerChanged, so assigning any of them
        /// regenerates all overlay layers. Only assigning a different collection object raises the
        /// callback; adding or removing items inside the same collection does not.
        /// </summary>
        public static readonly BindableProperty MapLabelsProperty = BindableProperty.Create(nameof(MapLabels),
            typeof(IEnumerable<MapLabel>), typeof(MapsuiMap), null, BindingMode.OneWay, null, OnMapMarkerChanged);

        public static readonly BindableProperty MapMarkersProperty = BindableProperty.Create(nameof(MapMarkers),
            typeof(IEnumerable<MapMarker>), typeof(MapsuiMap), null, BindingMode.OneWay, null, OnMapMarkerChanged);

        public static readonly BindableProperty MapEntriesProperty = BindableProperty.Create(nameof(MapEntries),
            typeof(IEnumerable<MapEntry>), typeof(MapsuiMap), null, BindingMode.OneWay, null, OnMapMarkerChanged);

        public static readonly BindableProperty MapLinesProperty = BindableProperty.Create(nameof(MapLines),
            typeof(IEnumerable<MapLine>), typeof(MapsuiMap), null, BindingMode.OneWay, null, OnMapMarkerChanged);

        /// <summary>
        /// A non-null value recenters the map on that entry through OnFocusEntryChanged.
        /// </summary>
        public static readonly BindableProperty FocusEntryProperty = BindableProperty.Create(nameof(FocusEntry),
            typeof(MapEntry), typeof(MapsuiMap), null, BindingMode.OneWay, null, OnFocusEntryChanged);

        public static readonly BindableProperty UserMarkerTypeToPlaceProperty = BindableProperty.Create(
            nameof(UserMarkerTypeToPlace), typeof(UserMarkerType), typeof(MapsuiMap), null, BindingMode.OneWay);

        public static readonly BindableProperty MapEntryTappedCommandProperty = BindableProperty.Create(
            nameof(MapEntryTappedCommand), typeof(ICommand), typeof(MapsuiMap), null, BindingMode.OneWay);

        public static readonly BindableProperty SetUserMarkerCommandProperty = BindableProperty.Create(
            nameof(SetUserMarkerCommand), typeof(ICommand), typeof(MapsuiMap), null, BindingMode.OneWay);

        /// <summary>
        /// These flags record which handlers RegisterEvents attached, so UnregisterEvents detaches
        /// exactly those and leaves other subscribers to the tap events in place.
        /// </summary>
        private bool _singleTapRegistered;
        private bool _doubleTapRegistered;
        private bool _longTapRegistered;
        private bool _addMarkerSingleTapRegistered;
        private bool _addMarkerDoubleTapRegistered;
        private bool _addMarkerLongTapRegistered;

        /// <summary>
        /// This flag is set while ZoomChanged is being raised, so a resolution change caused by a
        /// handler does not raise ZoomChanged again recursively.
        /// </summary>
        private bool _zoomChanging;
        /// <summary>
        /// UpdateLayers sets this flag while it rebuilds the layers; later calls wait until it
        /// clears.
        /// </summary>
        private bool _layerUpdateRunning;

        /// <summary>
        /// Each wrapper returns early when the value is unchanged, then stores it and raises
        /// PropertyChanged explicitly.
        /// </summary>
        public MapCoreSetup MapCoreSetup
        {
            get => (MapCoreSetup) GetValue(MapCoreSetupProperty);
            set
            {
                if (Equals(MapCoreSetup, value))
                    return;
                SetValue(MapCoreSetupProperty, value);
                OnPropertyChanged(nameof(MapCoreSetup));
            }
        }

        public MapSettings.Position MapPosition
        {
            get => (MapSettings.Position) GetValue(MapPositionProperty);
            set
            {
                if (Equals(MapPosition, value))
                    return;
                SetValue(MapPositionProperty, value);
                OnPropertyChanged(nameof(MapPosition));
            }
        }

        public IEnumerable<MapLabel> MapLabels
        {
            get => (IEnumerable<MapLabel>) GetValue(MapLabelsProperty);
            set
            {
                if (Equals(MapLabels, value))
                    return;
                SetValue(MapLabelsProperty, value);
                OnPropertyChanged(nameof(MapLabels));
            }
        }

        public IEnumerable<MapMarker> MapMarkers
        {
            get => (IEnumerable<MapMarker>) GetValue(MapMarkersProperty);
            set
            {
                if (Equals(MapMarkers, value))
                    return;
                SetValue(MapMarkersProperty, value);
                OnPropertyChanged(nameof(MapMarkers));
            }
        }

        public IEnumerable<MapEntry> MapEntries
        {
            get => (IEnumerable<MapEntry>) GetValue(MapEntriesProperty);
            set
            {
                if (Equals(MapEntries, value))
                    return;
                SetValue(MapEntriesProperty, value);
                OnPropertyChanged(nameof(MapEntries));
            }
        }

        public IEnumerable<MapLine> MapLines
        {
            get => (IEnumerable<MapLine>) GetValue(MapLinesProperty);
            set
            {
                if (Equals(MapLines, value))
                    return;
                SetValue(MapLinesProperty, value);
                OnPropertyChanged(nameof(MapLines));
            }
        }

        public MapEntry FocusEntry
        {
            get => (MapEntry) GetValue(FocusEntryProperty);
            set
            {
                if (Equals(FocusEntry, value))
                    return;
                SetValue(FocusEntryProperty, value);
                OnPropertyChanged(nameof(FocusEntry));
            }
        }

        /// <summary>
        /// The type that will be created on user action.
        /// </summary>
        public UserMarkerType UserMarkerTypeToPlace
        {
            get => (UserMarkerType) GetValue(UserMarkerTypeToPlaceProperty);
            set
            {
                if (UserMarkerTypeToPlace == value)
                    return;
                SetValue(UserMarkerTypeToPlaceProperty, value);
                OnPropertyChanged(nameof(UserMarkerTypeToPlace));
            }
        }

        /// <summary>
        /// The command to execute when the user tapped on one of the map entries.
        /// Gets passed the list of tapped <see cref="MapEntry"/> items.
        /// </summary>
        public ICommand MapEntryTappedCommand
        {
            get => (ICommand) GetValue(MapEntryTappedCommandProperty);
            set
            {
                if (Equals(MapEntryTappedCommand, value))
                    return;
                SetValue(MapEntryTappedCommandProperty, value);
                OnPropertyChanged(nameof(MapEntryTappedCommand));
            }
        }

        /// <summary>
        /// The command to execute when a new user marker should be created, get passed the type of <see cref="MapEntry"/>
        /// </summary>
        public ICommand SetUserMarkerCommand
        {
            get => (ICommand) GetValue(SetUserMarkerCommandProperty);
            set
            {
                if (Equals(SetUserMarkerCommand, value))
                    return;
                SetValue(SetUserMarkerCommandProperty, value);
                OnPropertyChanged(nameof(SetUserMarkerCommand));
            }
        }

        /// <summary>
        /// Gets or sets the back color of the map.
        /// </summary>
        public new Color BackColor
        {
            // Mapsui keeps the channels as 0–255 integers, which the integer overload of FromRgba
            // takes directly. Before a Map exists, the Xamarin BackgroundColor is returned
            // instead.
            get
            {
                if (Map == null)
                    return BackgroundColor;

                int r = Map.BackColor.R;
                int g = Map.BackColor.G;
                int b = Map.BackColor.B;
                int a = Map.BackColor.A;
                return Color.FromRgba(r, g, b, a);
            }
            set
            {
                if (BackColor == value)
                    return;
                // The Xamarin background and the Mapsui map color are set together so that both
                // places show the same color.
                BackgroundColor = value;
                Map.BackColor = XamarinColorToMapsuiColor(value);
                OnPropertyChanged(nameof(BackColor));
            }
        }

        public MapsuiMap()
        {
            // Locking rotation keeps the map north-up during gestures.
            Map.RotationLock = true;
        }

        /// <summary>
        /// Handlers receive the zoom as a fraction in [0, 1], clamped in OnViewportChanged.
        /// </summary>
        public event ZoomChangedEventHandler ZoomChanged;

        /// <summary>
        /// Registers all events that are specified.
        /// </summary>
        public void RegisterEvents(MapInteraction mapInteraction, MapInteraction addUserMarkerAction)
        {
            // Both arguments are bit flags, each bit is tested on its own, and a combined value
            // attaches several handlers. When the same gesture appears in both arguments, that
            // gesture runs both handlers.
            if ((mapInteraction & MapInteraction.SingleTap) == MapInteraction.SingleTap)
            {
                SingleTap += OnNativeMapEntryTapped;
                _singleTapRegistered = true;
            }

            if ((mapInteraction & MapInteraction.DoubleTap) == MapInteraction.DoubleTap)
            {
                DoubleTap += OnNativeMapEntryTapped;
                _doubleTapRegistered = true;
            }

            if ((mapInteraction & MapInteraction.LongTap) == MapInteraction.LongTap)
            {
                LongTap += OnNativeMapEntryTapped;
                _longTapRegistered = true;
            }

            if ((addUserMarkerAction & MapInteraction.SingleTap) == MapInteraction.SingleTap)
            {
                SingleTap += OnAddUserMarker;
                _addMarkerSingleTapRegistered = true;
            }

            if ((addUserMarkerAction & MapInteraction.DoubleTap) == MapInteraction.DoubleTap)
            {
                DoubleTap += OnAddUserMarker;
                _addMarkerDoubleTapRegistered = true;
            }

            if ((addUserMarkerAction & MapInteraction.LongTap) == MapInteraction.LongTap)
            {
                LongTap += OnAddUserMarker;
                _addMarkerLongTapRegistered = true;
            }

            // Raising one synthetic Resolution change right away gives ZoomChanged listeners and
            // MapPosition the current state without waiting for the first pan or zoom.
            Viewport.ViewportChanged += OnViewportChanged;
            OnViewportChanged(this, new PropertyChangedEventArgs(nameof(Viewport.Resolution)));
        }

        /// <summary>
        /// Unregisters all map events.
        /// </summary>
        public void UnregisterEvents()
        {
            if (_singleTapRegistered)
            {
                SingleTap -= OnNativeMapEntryTapped;
                _singleTapRegistered = false;
            }

            if (_doubleTapRegistered)
            {
                DoubleTap -= OnNativeMapEntryTapped;
                _doubleTapRegistered = false;
            }

            if (_longTapRegistered)
            {
                LongTap -= OnNativeMapEntryTapped;
                _longTapRegistered = false;
            }

            if (_addMarkerSingleTapRegistered)
            {
                SingleTap -= OnAddUserMarker;
                _addMarkerSingleTapRegistered = false;
            }

            if (_addMarkerDoubleTapRegistered)
            {
                DoubleTap -= OnAddUserMarker;
                _addMarkerDoubleTapRegistered = false;
            }

            if (_addMarkerLongTapRegistered)
            {
                LongTap -= OnAddUserMarker;
                _addMarkerLongTapRegistered = false;
            }

            // The viewport handler is detached without a flag because RegisterEvents attaches it
            // on every call.
            Viewport.ViewportChanged -= OnViewportChanged;
        }

        /// <summary>
        /// Centers the map on the specified point. If no resolution is given, the map will stay on the current zoomlevel.
        /// If the resolution is too small or too high, it will be moved to the either allowed maximum or minimum resolution.
        /// </summary>
        public void NavigateToPoint(double longitude, double latitude, double? resolution)
        {
            // A NaN coordinate keeps that component of the current center. For example, NaN
            // longitude with latitude 5 moves the map only vertically.
            if (double.IsNaN(longitude))
                longitude = Viewport.Center.X;
            if (double.IsNaN(latitude))
                latitude = Viewport.Center.Y;

            // A null resolution keeps the current zoom, and so does NaN. Positive infinity selects
            // the smallest entry of Map.Resolutions and negative infinity the largest; both
            // infinities are left unchanged when the list is empty.
            if (resolution != null)
            {
                if (double.IsNaN(resolution.Value))
                    resolution = Viewport.Resolution;

                if (double.IsPositiveInfinity(resolution.Value) && Map.Resolutions.Any())
                    resolution = Map.Resolutions.Min();
                if (double.IsNegativeInfinity(resolution.Value) && Map.Resolutions.Any())
                    resolution = Map.Resolutions.Max();
            }

            Navigator.NavigateTo(new Point(longitude, latitude), resolution ?? Viewport.Resolution);
        }

        /// <summary>
        /// Changes the current map zoom level to the given percentage in range [0, 1].
        /// </summary>
        public void ZoomToPercentage(double percentage)
        {
            // The fraction is mapped to a resolution by the exponential formula in
            // ConvertPercentageZoomToResolution.
            Navigator.ZoomTo(ConvertPercentageZoomToResolution(percentage));
        }

        /// <summary>
        /// Updates all map layers with the set of layers that is currently visible.
        /// </summary>
        public async Task UpdateLayers()
        {
            // Without entries or with no markers, nothing is regenerated, even when labels or
            // lines are set.
            if (MapEntries == null || MapMarkers == null || !MapMarkers.Any())
                return;

            // This waits in 10 ms steps while another update is still running, so two updates
            // never interleave their Modify calls.
            while (_layerUpdateRunning)
            {
                await Task.Delay(10);
            }

            try
            {
                _layerUpdateRunning = true;
                // The entries are copied once so that every generator below works on the same
                // snapshot and the source is enumerated only once.
                MapEntry[] entries = MapEntries.ToArray();
                List<ILayer> layers = new List<ILayer>();

                // create all labels first so that all labels are always above each icon
                if (MapLabels != null && MapLabels.Any())
                    layers.AddRange(GenerateTextLayers(entries, MapLabels.ToArray()));

                if (MapLines != null && MapLines.Any())
                    layers.AddRange(GenerateLineLayers(MapLines.ToArray()));

                // create icons for entries
                foreach (MapMarker marker in MapMarkers)
                    layers.AddRange(GenerateLayers(entries, marker));

                // Layer 0 is the background installed by OnMapCoreSetupChanged; all later layers
                // are removed and the new ones added in a single Modify call.
                Map.Layers.Modify(Map.Layers.Skip(1), layers);
            }
            finally
            {
                _layerUpdateRunning = false;
            }
        }

        /// <summary>
        /// This refreshes only the layers of one marker type. If a layer for the type already
        /// exists, open or "::DONE", its position is used for insertion; otherwise new layers go to
        /// the end. An existing MemoryLayer with the same name keeps its place and only gets the
        /// new data source. Each new layer is inserted at the same index, so a layer later in the
        /// list ends up in front of an earlier one.
        /// </summary>
        public void UpdateSingleLayer(string type)
        {
            int index = Map.Layers.Count();
            if (MapEntries == null)
                return;

            // Names are compared in upper case because GetLayerNameFor upper-cases marker types.
            if (Map.Layers.Any(l => l.Name == type.ToUpper() || l.Name == type.ToUpper() + "::DONE"))
            {
                index = Map.Layers.IndexOf(Map.Layers
                    .First(l => l.Name == type.ToUpper() || l.Name == type.ToUpper() + "::DONE"));
            }

            MapEntry[] entries = MapEntries.ToArray();
            IEnumerable<MapMarker> markers = MapMarkers.Where(m => m.Type == type);
            List<ILayer> layers = new List<ILayer>();
            foreach (MapMarker marker in markers)
                layers.AddRange(GenerateLayers(entries, marker));

            foreach (ILayer layer in layers)
            {
                if (Map.Layers.FirstOrDefault(l => l.Name == layer.Name) is MemoryLayer oldLayer &&
                    layer is MemoryLayer newMemoryLayer)
                    oldLayer.DataSource = newMemoryLayer.DataSource;
                else
                    Map.Layers.Insert(index, layer);
            }

            // DataHasChanged is raised on the first layer to make Mapsui redraw after the data
            // sources were swapped in place.
            Map.Layers.FirstOrDefault()?.DataHasChanged();
        }

        #region Property Callbacks

        /// <summary>
        /// If the tile database file does not exist, the method returns and leaves every layer and
        /// the home view unchanged.
        /// </summary>
        private static void OnMapCoreSetupChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is MapsuiMap map && newvalue is MapCoreSetup setup)
            {
                if (!File.Exists(setup.TileDatabase))
                    return;

                if (!string.IsNullOrEmpty(setup.Color))
                    map.Map.BackColor = Mapsui.Styles.Color.FromString(setup.Color);

                TileLayer background = new TileLayer(new MbTilesTileSource(
                    new SQLiteConnectionString(setup.TileDatabase)))
                {
                    Attribution = null
                };

                // Clearing removes the overlay layers as well; they return only on the next
                // UpdateLayers or UpdateSingleLayer call.
                map.Map.Layers.Clear();
                map.Map.Layers.Add(background);

                // The home center is clamped to ±1.9e7 map units on each axis and the resolution
                // to [2500, 78000]. For example, a HomeResolution of 100 becomes 2500. The lambda
                // captures the clamped values and only stores the home view; it does not move the
                // map here.
                double homeLongitude = setup.HomeLongitude.Clamp(-1.9e+07, 1.9e+07);
                double homeLatitude = setup.HomeLatitude.Clamp(-1.9e+07, 1.9e+07);
                double homeResolution = setup.HomeResolution.Clamp(2500d, 78000d);

                map.Map.Home = n =>
                    n.NavigateTo(new Point(homeLongitude, homeLatitude), homeResolution);
            }
        }

        /// <summary>
        /// The task from UpdateLayers is not awaited, so this callback returns while the update may
        /// still be waiting for a running one.
        /// </summary>
        private static void OnMapMarkerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MapsuiMap map)
                map.UpdateLayers();
        }

        /// <summary>
        /// Clearing the focus (null) leaves the view where it is.
        /// </summary>
        private static void OnFocusEntryChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (newvalue == null)
                return;

            // The map centers on the entry at the last resolution listed in Map.Resolutions.
            if (bindable is MapsuiMap map && newvalue is MapEntry entry)
                map.Navigator.NavigateTo(new Point(entry.Longitude, entry.Latitude), map.Map.Resolutions.Last());
        }

        #endregion

        /// <summary>
        /// The hit test at the tap position, with zero margin, collects the MapEntry objects stored
        /// under the "Entry" attribute by the feature generators. Mapsui's GetMapInfo reports only
        /// layers with IsMapInfoLayer set, so only icon layers of markers with Popup enabled can be
        /// hit; label layers never can. The command runs only when at least one entry was found,
        /// and it receives a List&lt;MapEntry&gt;.
        /// </summary>
        private void OnNativeMapEntryTapped(object sender, TappedEventArgs e)
        {
            List<MapEntry> tappedEntries = GetMapInfo(e.ScreenPosition, 0)?.MapInfoRecords?
                .Where(r => r.Feature?["Entry"] != null && r.Feature?["Entry"] is MapEntry)
                .Select(r => r.Feature["Entry"] as MapEntry)
                .ToList();

            if (tappedEntries != null && tappedEntries.Any())
            {
                MapEntryTappedCommand?.Execute(tappedEntries);
            }
        }

        /// <summary>
        /// Nothing happens while the type to place is None. The map does not add the built entry
        /// itself; SetUserMarkerCommand decides what to do with it.
        /// </summary>
        private void OnAddUserMarker(object sender, TappedEventArgs e)
        {
            // ReSharper disable once InvertIf
            if (UserMarkerTypeToPlace != UserMarkerType.None)
            {
                // The marker type is built from the enum name in lower case, so a value named X
                // gives "usermarker_x". The icon for that type comes from
                // ResourceAccess.GetIconStreamForType during layer generation.
                string type = "usermarker_" + UserMarkerTypeToPlace.ToString().ToLower();
                // The screen position is converted to world coordinates, the same units as
                // Longitude and Latitude of other entries and as the Viewport center.
                Point worldPoints = Viewport.ScreenToWorld(e.ScreenPosition);
                // The ID is the current tick count modulo int.MaxValue, so it always fits in an
                // int. The Key is a new GUID text. The default name is the resource
                // "UserMarker_DefaultName_" followed by the enum name, and
                // ResourceManager.GetString returns null when that key is missing.
                MapEntry newUserEntry = new MapEntry
                {
                    ID = Convert.ToInt32(DateTime.Now.Ticks % int.MaxValue),
                    Key = Guid.NewGuid() + string.Empty,
                    Type = type,
                    Map = MapCoreSetup?.MapKey,
                    Mode = Mvx.IoCProvider.Resolve<IAppSettings>().ActiveMode,
                    Name = AppResources.ResourceManager.GetString($"UserMarker_DefaultName_{UserMarkerTypeToPlace}"),
                    Description = string.Empty,
                    Longitude = worldPoints.X,
                    Latitude = worldPoints.Y,
                    IsUserGenerated = true
                };

                SetUserMarkerCommand?.Execute(newUserEntry);
            }
        }

        /// <summary>
        /// A resolution change is turned into a zoom fraction, clamped to [0, 1] and raised as
        /// ZoomChanged. A change to the resolution or the center then copies the viewport state
        /// into the bound MapPosition object.
        /// </summary>
        private void OnViewportChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Viewport.Resolution) && !_zoomChanging)
            {
                try
                {
                    _zoomChanging = true;
                    double newZoomPercentage = ConvertResolutionToZoomPercentage(Viewport.Resolution);
                    if (newZoomPercentage < 0)
                        newZoomPercentage = 0;
                    if (newZoomPercentage > 1)
                        newZoomPercentage = 1;

                    ZoomChanged?.Invoke(this, newZoomPercentage);
                }
                finally
                {
                    _zoomChanging = false;
                }
            }

            if (MapPosition != null && (e.PropertyName == nameof(Viewport.Resolution) ||
                                        e.PropertyName == nameof(Viewport.Center)))
            {
                MapPosition.Resolution = Viewport.Resolution;
                MapPosition.Longitude = Viewport.Center.X;
                MapPosition.Latitude = Viewport.Center.Y;
            }
        }

        #region Memory Layer generators

        /// <summary>
        /// Marker layers are named by the upper-cased type with "::DONE" appended for done entries;
        /// UpdateSingleLayer relies on this scheme to find existing layers.
        /// </summary>
        private string GetLayerNameFor(MapMarker marker, bool isDone = false)
        {
            return $"{marker.Type.ToUpper()}{(isDone ? "::DONE" : "")}";
        }

        private string GetLayerNameFor(MapEntry entry)
        {
            return $"{entry.Type.ToUpper()}{(entry.IsDone ? "::DONE" : "")}";
        }

        /// <summary>
        /// Line layers are named by the line key and label layers by the raw label type, which is
        /// not upper-cased.
        /// </summary>
        private string GetLayerNameFor(MapLine line)
        {
            return line.Key;
        }

        private string GetLayerNameFor(MapLabel label)
        {
            return label.Type;
        }

        /// <summary>
        /// Creates up to two layer for this marker, one done and one not done.
        /// </summary>
        private IEnumerable<ILayer> GenerateLayers(MapEntry[] entries, MapMarker marker)
        {
            List<ILayer> layers = new List<ILayer>();

            // Done entries first so that all dones entries are below the open entries.
            MapEntry[] doneEntries = entries.Where(e => e.Type == marker.Type && e.IsDone).ToArray();
            if (doneEntries.Any())
            {
                string doneLayerName = GetLayerNameFor(marker, true);
                Features iconFeatures = GetIconFeatures(doneEntries, marker);
                if (iconFeatures.Any())
                {
                    MemoryLayer doneLayer = new MemoryLayer(doneLayerName)
                    {
                        Name = doneLayerName,
                        DataSource = new MemoryProvider(iconFeatures),
                        Style = GetSymbolStyle(marker.Type + "_done"),
                        IsMapInfoLayer = marker.Popup,
                        MinVisible = marker.MinVisible,
                        MaxVisible = marker.MaxVisible
                    };

                    layers.Add(doneLayer);
                }
            }

            MapEntry[] openEntries = entries.Where(e => e.Type == marker.Type && !e.IsDone).ToArray();
            if (openEntries.Any())
            {
                string openLayerName = GetLayerNameFor(marker, false);
                Features iconFeatures = GetIconFeatures(openEntries, marker);
                if (iconFeatures.Any())
                {
                    MemoryLayer openLayer = new MemoryLayer(openLayerName)
                    {
                        Name = openLayerName,
                        DataSource = new MemoryProvider(iconFeatures),
                        Style = GetSymbolStyle(marker.Type),
                        IsMapInfoLayer = marker.Popup,
                        MinVisible = marker.MinVisible,
                        MaxVisible = marker.MaxVisible
                    };

                    layers.Add(openLayer);
                }
            }

            return layers;
        }

        /// <summary>
        /// Creates all line layers, joining connected lines of the same type.
        /// </summary>
        private IEnumerable<ILayer> GenerateLineLayers(MapLine[] lines)
        {
            List<ILayer> layers = new List<ILayer>();

            // create lines for every line
            //  ___________
            // | A -> B -> |
            // for performance, we join all that are on top of each other.
            ILayer AddLayer(MapLine line, IEnumerable<Point> pointData)
            {
                // Visibility comes from the first marker of the same type; without one, the range
                // 0 to 999999999 is used.
                MapMarker marker = MapMarkers.FirstOrDefault(m => m.Type == line.Type);

                // The nested Line initializer sets properties on the pen VectorStyle already holds
                // rather than creating a new one. Color and name come from the last line of the
                // run passed to AddLayer.
                VectorStyle lineStyle = new VectorStyle
                {
                    Fill = null,
                    Outline = null,
                    Line =
                    {
                        Color = Mapsui.Styles.Color.FromString(line.Color),
                        Width = 2,
                        PenStyle = PenStyle.Solid
                    }
                };

                string layerName = GetLayerNameFor(line);
                return new MemoryLayer(layerName)
                {
                    Name = layerName,
                    Style = lineStyle,
                    DataSource = new MemoryProvider(
                        new Feature
                        {
                            Styles = new List<IStyle> { lineStyle },
                            Geometry = new LineString(pointData)
                        }),
                    MinVisible = marker?.MinVisible ?? 0,
                    MaxVisible = marker?.MaxVisible ?? 999999999
                };
            }

            MapLine lastLine = null;
            List<Point> points = new List<Point>();

            // combine like lines
            foreach (MapLine line in lines.Where(l => !string.IsNullOrEmpty(l.Color)))
            {
                // A type change or a start point away from the previous end closes the current run
                // as a layer and starts a new one.
                if (lastLine != null && (lastLine.Type != line.Type || Math.Abs(points.Last().X - line.StartLongitude) > 0.0001 ||
                    Math.Abs(points.Last().Y - line.StartLatitude) > 0.0001))
                {
                    // join the lines for all ending at the same point
                    layers.Add(AddLayer(lastLine, points));
                    lastLine = null;
                    points = new List<Point>();
                }

                // add all points to the line
                if (points.Count == 0)
                    points.Add(new Point(line.StartLongitude, line.StartLatitude));
                points.Add(new Point(line.EndLongitude, line.EndLatitude));
                lastLine = line;
            }

            // The last open run is emitted after the loop, because the loop closes a run only when
            // the next line breaks it.
            if (lastLine != null)
                layers.Add(AddLayer(lastLine, points));

            return layers;
        }

        /// <summary>
        /// Creates labels from a set of labels and entries
        /// </summary>
        private IEnumerable<ILayer> GenerateTextLayers(MapEntry[] entries, MapLabel[] labels)
        {
            // create one label for every type.
            foreach (MapLabel label in labels)
            {
                Features features = GetLabelFeatures(entries, label);
                if (features.Any())
                {
                    string layerName = GetLayerNameFor(label);
                    yield return new MemoryLayer(layerName)
                    {
                        Name = layerName,
                        DataSource = new MemoryProvider(features),
                        Style = null,
                        IsMapInfoLayer = false,
                        MinVisible = label.MinVisible,
                        MaxVisible = label.MaxVisible
                    };
                }
            }
        }

        #endregion

        #region Feature Generators

        /// <summary>
        /// Each feature stores its entry under "Entry" and its marker under "Marker";
        /// OnNativeMapEntryTapped reads "Entry" back after a hit test.
        /// </summary>
        private Features GetIconFeatures(IEnumerable<MapEntry> entries, MapMarker marker)
        {
            Features features = new Features();
            foreach (MapEntry entry in entries.Where(e => e.Type == marker.Type))
            {
                Feature feature = new Feature
                {
                    Geometry = new Point(entry.Longitude, entry.Latitude),
                    ["Entry"] = entry,
                    ["Marker"] = marker
                };
                features.Add(feature);
            }

            return features;
        }

        /// <summary>
        /// The icon stream for the type is registered with Mapsui's BitmapRegistry on every call,
        /// and the style refers to the returned id. Scale 1 and a zero offset center the icon
        /// unscaled on the point.
        /// </summary>
        private SymbolStyle GetSymbolStyle(string type)
        {
            int bitmapId = BitmapRegistry.Instance.Register(ResourceAccess.GetIconStreamForType(type));
            return new SymbolStyle
            {
                BitmapId = bitmapId,
                SymbolScale = 1,
                SymbolOffset = new Offset(0, 0)
            };
        }

        /// <summary>
        /// A color starting with "#" is parsed as hex; any other value is used as a key into the
        /// application resources and cast to Color. The cast throws if the resource is not a Color.
        /// </summary>
        private Features GetLabelFeatures(MapEntry[] entries, MapLabel label)
        {
            Color forecolor = label.Forecolor.StartsWith("#", StringComparison.Ordinal)
                ? Color.FromHex(label.Forecolor)
                : (Color) Application.Current.Resources[label.Forecolor];
            Color halocolor = label.Halocolor.StartsWith("#", StringComparison.Ordinal)
                ? Color.FromHex(label.Halocolor)
                : (Color) Application.Current.Resources[label.Halocolor];

            Features features = new Features();

            foreach (MapEntry entry in entries.Where(e => e.Type == label.Type))
            {
                Feature feature = new Feature
                {
                    Geometry = new Point(entry.Longitude, entry.Latitude),
                    ["Entry"] = entry,
                    ["Label"] = label
                };

                // Each label shows the entry's name centered on the point, with a 2-wide halo and
                // no background box.
                feature.Styles.Add(new LabelStyle
                {
                    Text = entry.Name,
                    Font = {Size = label.Fontsize},
                    ForeColor = XamarinColorToMapsuiColor(forecolor),
                    BackColor = null,
                    Halo = new Pen(XamarinColorToMapsuiColor(halocolor), 2),
                    HorizontalAlignment = LabelStyle.HorizontalAlignmentEnum.Center
                });

                features.Add(feature);
            }

            return features;
        }

        #endregion

        /// <summary>
        /// Xamarin channels are doubles in [0, 1], scaled to 0–255 with Convert.ToInt32, which
        /// rounds halves to even. For example, 0.5 gives 127.5, which becomes 128.
        /// </summary>
        private Mapsui.Styles.Color XamarinColorToMapsuiColor(Color color)
        {
            int r = Convert.ToInt32(255 * color.R);
            int g = Convert.ToInt32(255 * color.G);
            int b = Convert.ToInt32(255 * color.B);
            int a = Convert.ToInt32(255 * color.A);
            return new Mapsui.Styles.Color(r, g, b, a);
        }

        /// <summary>
        /// With n = min(resolution count, 5) and resMax as half the largest resolution, the result
        /// is resMax · 2^(−zoom·n). For example, with a largest resolution of 80000 and at least
        /// five levels, zoom 0.5 gives 40000 · 2^−2.5 ≈ 7071. With no resolutions the result is 0.
        /// </summary>
        private double ConvertPercentageZoomToResolution(double zoom)
        {
            if (Map?.Resolutions == null || !Map.Resolutions.Any())
                return 0;

            double resMax = Map.Resolutions.Max() / 2;
            float min = 1.0f / Math.Min(Map.Resolutions.Count, 5);
            return resMax * Math.Exp(-zoom * Math.Log(2) / min);
        }

        /// <summary>
        /// This is the inverse of ConvertPercentageZoomToResolution: −log2(resolution / resMax) /
        /// n. For example, 7071 with resMax 40000 and n = 5 gives 2.5 / 5 = 0.5, while the full
        /// 80000 gives −0.2, which OnViewportChanged clamps to 0.
        /// </summary>
        private double ConvertResolutionToZoomPercentage(double resolution)
        {
            if (Map?.Resolutions == null || !Map.Resolutions.Any())
                return 0;

            double resMax = Map.Resolutions.Max() / 2;
            float min = 1.0f / Math.Min(Map.Resolutions.Count, 5);
            return -Math.Log(resolution / resMax, 2) * min;
        }
    }
}
