/*
 * Runs MapViewModel in process over the app's sample data.db3 and map file. Both are copied into a
 * temporary HOME folder, so each test edits its own copy of the database and settings. The
 * constructor marks overworld as available. Map builds the view model with repositories on the
 * shared SQLite service. Unless told not to, it fires ViewAppeared and polls until the entries are
 * loaded, which happens off the calling thread. Settings changes are written back through the
 * settings property setters. The messenger is shared, so app-status messages published by a test
 * reach the view model.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels;
using AlteTia.Tests.Data;
using AlteTia.Tests.Harness;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Xunit;

namespace AlteTia.Tests.Rules
{
    /// <summary>
    /// Rules of the map on its view model over the sample data.db3 and map file, in a fresh data folder that is HOME.
    /// </summary>
    public sealed class MapRulesTests : IDisposable
    {
        private readonly TempFolder _home = new TempFolder(home: true);
        private readonly MvxMessengerHub _messenger = new MvxMessengerHub();
        private readonly TestSQLiteService _sqlite;
        private readonly AppSettings _settings;

        public MapRulesTests()
        {
            var documents = Path.Combine(_home.Path, "Documents");
            var root = AppProcess.RepositoryRoot();
            File.Copy(Path.Combine(root, "AlteTia.Droid", "Assets", "data.db3"), Path.Combine(documents, "data.db3"));
            File.Copy(Path.Combine(root, "stubs", "Backend", "data", "maps", "overworld.mbtiles"), Path.Combine(documents, "overworld.mbtiles"));
            _sqlite = new TestSQLiteService(documents);
            _settings = InProcess.Settings(_messenger);
            // MapSettings is read, changed and assigned back, so the change goes through the
            // setter into the stored settings.
            var mapSettings = _settings.MapSettings;
            mapSettings.AvailableMaps.Add("overworld");
            _settings.MapSettings = mapSettings;
        }

        public void Dispose()
        {
            _sqlite.CloseAllConnections();
            _home.Dispose();
        }

        /// <summary>
        /// With appear false only Prepare runs; that is enough for tests that read MapCoreSetup as
        /// Prepare sets it.
        /// </summary>
        private MapViewModel Map(bool appear = true)
        {
            var s = _sqlite;
            var vm = new MapViewModel(_settings, UserDialogs.Instance, _messenger, null, s, new ModeDatabaseRepository(s), new MapEntryDatabaseRepository(_settings, s),
                new MapLineDatabaseRepository(_settings, s), new MapLabelDatabaseRepository(s), new MapMarkerDatabaseRepository(s), new MapDatabaseRepository(_settings, s),
                new MapFilterGroupingDatabaseRepository(s), new RegionFilterDatabaseRepository(s), new CollectableGroupsDatabaseRepository(s), new CollectableGroupsDisplayDatabaseRepository(s));
            vm.Prepare("overworld");
            if (appear)
            {
                vm.ViewAppeared();
                Until(() => vm.IsLoadedInstance && vm.MapEntries != null);
            }
            return vm;
        }

        private static void Until(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about five seconds, then asserts once more so that a
            // timeout fails the test.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        private void Filter(string json)
        {
            var mapSettings = _settings.MapSettings;
            // Each key in the JSON adds or overwrites one filter value; keys set by earlier calls
            // are kept.
            foreach (var pair in JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(json))
                mapSettings.Filter[pair.Key] = pair.Value;
            _settings.MapSettings = mapSettings;
        }

        [Fact]
        public void ExtensionIsFollowedWhileItsConditionsHold()
        {
            // Sets an extension on overworld that redirects to dungeon_1 while heartpiece_01 is
            // done and bottle_01 is not.
            _sqlite.GetConnection(Core.DependencyServices.Database.Data).Execute("UPDATE maps SET extension = ? WHERE key = 'overworld'",
                "{\"TargetMap\":\"dungeon_1\",\"Condition\":{\"Operation\":\"And\",\"Children\":[{\"EntryKey\":\"heartpiece_01\",\"ExpectedDoneValue\":true},{\"EntryKey\":\"bottle_01\",\"ExpectedDoneValue\":false}]}}");

            // With no progress the And condition fails, so the map stays overworld.
            Assert.Equal("overworld", Map(false).MapCoreSetup.MapKey);
            _settings.Progress = "{\"First\":{\"heartpiece_01\":true}}";
            Assert.Equal("dungeon_1", Map(false).MapCoreSetup.MapKey);
            // Only the active mode's progress counts.
            _settings.ActiveMode = "Second";
            Assert.Equal("overworld", Map(false).MapCoreSetup.MapKey);
            _settings.ActiveMode = "First";
            // bottle_01 being done breaks the second child of the And, so the redirect no longer
            // applies.
            _settings.Progress = "{\"First\":{\"heartpiece_01\":true,\"bottle_01\":true}}";
            Assert.Equal("overworld", Map(false).MapCoreSetup.MapKey);
        }

        [Fact]
        public void LevelsListTheNeighboursAndSwitchTheMap()
        {
            var db = _sqlite.GetConnection(Core.DependencyServices.Database.Data);
            // Links the two maps as levels in both directions so the level buttons appear.
            db.Execute("UPDATE maps SET level_down = 'dungeon_1' WHERE key = 'overworld'");
            db.Execute("UPDATE maps SET level_up = 'overworld' WHERE key = 'dungeon_1'");
            var vm = Map();
            Assert.True(vm.ShowMapLevelButtons);
            // Two levels are listed, and only the current map, the first, is selected.
            Assert.Equal(new[] { true, false }, vm.MapLevels.Select(l => l.Selected));

            // The map switch completes asynchronously, so the test waits for both the new key and
            // the reloaded entries.
            vm.NavigateLevelCommand.Execute(vm.MapCoreSetup.LevelDownKey);
            Until(() => vm.MapCoreSetup.MapKey == "dungeon_1" && vm.MapEntries != null);
            Assert.Equal(new[] { false, true }, vm.MapLevels.Select(l => l.Selected));
            Assert.Equal(new[] { "gratitudecrystals_04", "heartcontainer_01" }, vm.MapEntries.Select(e => e.Key).OrderBy(k => k));
        }

        [Fact]
        public void FiltersHideByDoneStateTypeRuleAndRegion()
        {
            _settings.Progress = "{\"First\":{\"goddesschest_02\":true}}";
            // Hides done entries, heart pieces and bottles; with zoomfilter off, every marker is
            // expected to have MaxVisible 999999999.
            Filter("{\"show_done\":\"Undone\",\"heartpiece\":false,\"bottle\":false,\"zoomfilter\":false}");
            var vm = Map();
            // other_01 is assigned to heartpiece_01, labels stay whatever is done.
            Assert.Equal(new[] { "dungeon_01", "goddesschest_01", "goddesschest_03", "gratitudecrystals_01", "gratitudecrystals_02", "label_01", "label_02" },
                vm.MapEntries.Select(e => e.Key).OrderBy(k => k));
            Assert.All(vm.MapMarkers, m => Assert.Equal(999999999d, m.MaxVisible));

            // A fresh view model is built after this change, so the new filters apply when it
            // loads.
            Filter("{\"show_done\":\"All\",\"heartpiece\":true,\"bottle\":true,\"region_filter\":\"ancient_cistern\"}");
            Assert.Equal(new[] { "bottle_02", "dungeon_01", "goddesschest_02", "goddesschest_03", "gratitudecrystals_02", "heartpiece_02", "label_01", "label_02" },
                Map().MapEntries.Select(e => e.Key).OrderBy(k => k));
        }

        [Fact]
        public void UserMarkersArePlacedStoredShownAndDeletedUpToTheLimit()
        {
            var vm = Map();
            // The red user-marker filter is switched off first, to check that placing a red marker
            // turns it back on.
            var red = vm.MapFilterGroupings.Single(g => g.TitleKey == "usermarkers").Entries.Single(e => e.Key == "usermarker_red");
            red.CurrentValue = false;
            vm.PlaceUserMarkerCommand.Execute(UserMarkerType.Red);
            Assert.Equal(UserMarkerType.Red, vm.UserMarkerTypeToPlace);

            var marker = new MapEntry { ID = 7, Key = "m1", Type = "usermarker_red", Map = "overworld", Mode = "First", Name = "Red marker", IsUserGenerated = true };
            // Updating with the marker ends placement, turns the red filter back on and stores the
            // marker in the UserMarkers JSON.
            vm.UpdateUserMarkerCommand.Execute(marker);
            Assert.Equal(UserMarkerType.None, vm.UserMarkerTypeToPlace);
            Assert.Equal(true, red.CurrentValue);
            Assert.Equal("m1", JsonConvert.DeserializeObject<MapEntry[]>(_settings.UserMarkers).Single().Key);
            Until(() => vm.MapEntries?.Any(e => e.Key == "m1") == true);

            // Deleting removes the marker from the stored list and leaves an empty JSON array.
            vm.DeleteUserEntryCommand.Execute(marker);
            Assert.Equal("[]", _settings.UserMarkers);

            // 128 stored markers reach the limit: placing another is refused, placement stays
            // None, and a dialog mentions 128.
            _settings.UserMarkers = JsonConvert.SerializeObject(Enumerable.Range(0, 128).Select(i => new MapEntry { Key = "k" + i, Type = "usermarker_blue", Mode = "First" }));
            vm.PlaceUserMarkerCommand.Execute(UserMarkerType.Blue);
            Assert.Equal(UserMarkerType.None, vm.UserMarkerTypeToPlace);
            Assert.Contains(Android.Headless.Overlay.Dialogs, d => d.Message.Contains("128"));
        }

        [Fact]
        public void PositionIsStoredOnSleep()
        {
            var vm = Map();
            vm.MapPosition.Longitude = 3000000;
            vm.MapPosition.Latitude = -1000000;
            vm.MapPosition.Resolution = 5000;
            // Publishing Sleep on the shared messenger makes the view model write its current
            // position into MapSettings.Positions under the map key.
            _messenger.Publish(new AppStatus(this, AppStatus.StatusChange.Sleep));
            var stored = _settings.MapSettings.Positions["overworld"];
            Assert.Equal((3000000d, -1000000d, 5000d), (stored.Longitude, stored.Latitude, stored.Resolution));
        }
    }
}
