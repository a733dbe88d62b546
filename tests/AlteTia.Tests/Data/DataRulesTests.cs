using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Resources;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Xunit;

namespace AlteTia.Tests.Data
{
    /// <summary>
    /// Rules of the data layer; each test runs in a fresh data folder that is HOME.
    /// </summary>
    public sealed class DataRulesTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "altetia-data-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly MvxMessengerHub _messenger = new MvxMessengerHub();
        private readonly TestSQLiteService _sqlite;

        public DataRulesTests()
        {
            Directory.CreateDirectory(Path.Combine(_home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", _home);
            _sqlite = new TestSQLiteService(_home);
        }

        public void Dispose()
        {
            _sqlite.CloseAllConnections();
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(_home, true);
        }

        private AppSettings NewSettings(string activeMode = "First")
        {
            var settings = new AppSettings(_messenger, null);
            settings.Init(new Mode { Key = activeMode });
            return settings;
        }

        private void Insert<T>(params T[] rows) where T : new()
        {
            var connection = _sqlite.GetConnection(Core.DependencyServices.Database.Data);
            connection.CreateTable<T>();
            connection.InsertAll(rows);
        }

        [Fact]
        public void MapEntriesAreFilteredByTheActiveMode()
        {
            Insert(new MapEntry { Key = "a", Mode = "First" }, new MapEntry { Key = "b", Mode = "Second" }, new MapEntry { Key = "c", Mode = "First,Second" });
            var settings = NewSettings();
            var repository = new MapEntryDatabaseRepository(settings, _sqlite);

            Assert.Equal(new[] { "a", "c" }, repository.GetAll().Select(e => e.Key));
            settings.ActiveMode = "Second";
            Assert.Equal(new[] { "b", "c" }, repository.GetAll().Select(e => e.Key));
        }

        [Fact]
        public void MapColourIsOverriddenByTheSelectedTheme()
        {
            Insert(new Map { Key = "overworld", Color = "#111111" }, new Map { Key = "dungeon_1", Color = "#222222" });
            Insert(new MapThemeColor { Theme = "Dark", Map = "overworld", Color = "#333333" }, new MapThemeColor { Theme = "Default", Map = "dungeon_1", Color = "#444444" });
            var settings = NewSettings();
            settings.SelectedAppTheme = Theme.Dark;

            var maps = new MapDatabaseRepository(settings, _sqlite).GetAll().ToDictionary(m => m.Key, m => m.Color);

            Assert.Equal("#333333", maps["overworld"]);
            Assert.Equal("#222222", maps["dungeon_1"]);
        }

        [Fact]
        public async Task UpgradesAreLinkedToItemsAndEquipmentFromOtherTables()
        {
            Insert(new Equipment { Key = "bow" }, new Equipment { Key = "big_bow" });
            Insert(new Item { Key = "feather", Name = "Bird Feather" });
            Insert(new EquipmentUpgrade { Key = "big_bow", ItemKey = "feather", Amount = 2 }, new EquipmentUpgrade { Key = "big_bow", ItemKey = "bow", Amount = 1 },
                new EquipmentUpgrade { Key = "big_bow", ItemKey = "unknown", Amount = 1 });

            var equipment = (await new EquipmentDatabaseRepository(_sqlite).GetAllAsync()).ToDictionary(e => e.Key);

            Assert.Equal(new[] { "feather", "bow" }, equipment["big_bow"].UpgradeMaterials.Select(u => u.Item.Key));
            Assert.IsType<Equipment>(equipment["big_bow"].UpgradeMaterials[1].Item);
            Assert.Empty(equipment["bow"].UpgradeMaterials);
            // A search finds equipment by the names of its materials.
            Assert.True(equipment["big_bow"].DoesMatch("feather"));
            Assert.False(equipment["bow"].DoesMatch("feather"));
        }

        [Fact]
        public void SettingsSurviveARestart()
        {
            var settings = NewSettings();
            settings.ActiveMode = "Second";
            settings.SelectedAppTheme = Theme.Default;
            settings.ChecklistSettings = new SafeDictionary<string, object> { ["heartpiece::SortOrderIndex"] = 1 };

            var restarted = NewSettings();

            Assert.Equal("Second", restarted.ActiveMode);
            Assert.Equal(Theme.Default, restarted.SelectedAppTheme);
            Assert.Equal(1L, restarted.ChecklistSettings["heartpiece::SortOrderIndex"]);
        }

        [Fact]
        public void EntriesAreGroupedByTheRegionPolygonThatContainsThem()
        {
            var regions = new[] { new RegionFilter { Key = "west", Polygon = "0,0;10,0;10,10;0,10" }, new RegionFilter { Key = "east", Polygon = "10,0;20,0;15,10" } };

            string RegionOf(double longitude, double latitude) => regions.FirstOrDefault(r =>
                new Mapsui.Geometries.Polygon(new Mapsui.Geometries.LinearRing(r.PolygonPoints)).Contains(new Mapsui.Geometries.Point(longitude, latitude)))?.Key;

            Assert.Equal("west", RegionOf(5, 5));
            Assert.Equal("east", RegionOf(15, 2));
            Assert.Null(RegionOf(19, 9));
        }

        [Fact]
        public void SafeDictionaryRoundTripsAsAPlainJsonObject()
        {
            var json = JsonConvert.SerializeObject(new SafeDictionary<string, string> { ["a"] = "b" });
            var read = JsonConvert.DeserializeObject<SafeDictionary<string, string>>(json);

            Assert.Equal("{\"a\":\"b\"}", json);
            Assert.Equal("b", read["a"]);
            Assert.Null(read["missing"]);
        }

        [Fact]
        public void PushDataIsKeptInTheDataFolderAndChangesAreAnnounced()
        {
            var events = new List<AppEvent.OccuredEvent>();
            var token = _messenger.Subscribe<AppEvent>(e => events.Add(e.Event), MvxReference.Strong);
            var message = new PushData { Title = "Title", Message = "Text", Received = DateTime.Now };

            new PushDataFileRepository(_messenger).ModifyData(message);
            message.Sticky = true;
            new PushDataFileRepository(_messenger).ModifyData(message);

            var stored = Assert.Single(new PushDataFileRepository(_messenger).GetAll());
            Assert.True(stored.Sticky);
            Assert.True(File.Exists(Path.Combine(_home, "Documents", "push_data.json")));
            new PushDataFileRepository(_messenger).RemoveData(stored);
            Assert.Equal(0, new PushDataFileRepository(_messenger).Count());
            Assert.Equal(3, events.Count(e => e == AppEvent.OccuredEvent.PushDataChanged));
            _messenger.Unsubscribe<AppEvent>(token);
        }

        [Fact]
        public void SettingIsDoneRaisesPropertyChangedOnce()
        {
            var entry = new MapEntry();
            var changes = new List<string>();
            entry.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            entry.IsDone = true;
            entry.IsDone = true;

            Assert.Equal(new[] { nameof(MapEntry.IsDone) }, changes);
        }
    }
}
