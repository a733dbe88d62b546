/*
 * Collects the setup for showing one map: its key, tile database, home position, level-navigation
 * keys and colour.
 */
using AlteTia.Core.Model.Settings;

namespace AlteTia.Core.Model.Data
{
    public class MapCoreSetup
    {
        #region Properties
        public string MapKey { get; set; }

        public string TileDatabase { get; set; }

        public double HomeLongitude { get; set; }

        public double HomeLatitude { get; set; }

        public double HomeResolution { get; set; }
        public string LevelDownKey { get; set; }
        public string LevelUpKey { get; set; }
        public bool HasLevelNavigation => !string.IsNullOrEmpty(LevelDownKey) || !string.IsNullOrEmpty(LevelUpKey);
        public string Color { get; set; }

        #endregion

        #region Constructor

        public MapCoreSetup(string tileDatabase, Map map, MapSettings.Position position)
        {
            MapKey = map.Key;
            TileDatabase = tileDatabase;

            // A non-null position wins over the map's start values; for example, a null position
            // with a map starting at resolution 2 gives HomeResolution 2. The map itself must not
            // be null, since Key, LevelDown and LevelUp are read from it directly.
            HomeLongitude = position?.Longitude ?? map?.StartLongitude ?? 0;
            HomeLatitude = position?.Latitude ?? map?.StartLatitude ?? 0;
            HomeResolution = position?.Resolution ?? map?.StartResolution ?? 4;

            LevelDownKey = map.LevelDown;
            LevelUpKey = map.LevelUp;
            Color = map?.Color;
        }

        #endregion

    }
}
