/*
 * Checks what two repositories build from rows stored in a fresh SQLite data file. Each test gets
 * its own HOME folder from TempFolder and a TestSQLiteService that keeps data.db3 there. Insert
 * writes the rows straight into tables, a repository reads them back, and the test asserts on the
 * result. Dispose closes the connection before it deletes the folder, so the file is no longer
 * held open when it is removed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Resources;
using AlteTia.Tests.Harness;
using Xunit;

namespace AlteTia.Tests.Data
{
    /// <summary>
    /// Rules of the data layer; each test runs in a fresh data folder that is HOME.
    /// </summary>
    public sealed class DataRulesTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so HOME already points at the fresh
        /// folder when _sqlite is created in it.
        /// </summary>
        private readonly TempFolder _home = new TempFolder(home: true);
        private readonly TestSQLiteService _sqlite;

        public DataRulesTests() => _sqlite = new TestSQLiteService(_home.Path);

        public void Dispose()
        {
            _sqlite.CloseAllConnections();
            _home.Dispose();
        }

        /// <summary>
        /// CreateTable makes the table for T if it is not there yet, so calling Insert twice with
        /// the same type adds to the same table.
        /// </summary>
        private void Insert<T>(params T[] rows) where T : new()
        {
            var connection = _sqlite.GetConnection(Core.DependencyServices.Database.Data);
            connection.CreateTable<T>();
            connection.InsertAll(rows);
        }

        [Fact]
        public void MapColourIsOverriddenByTheSelectedTheme()
        {
            // Only overworld has a colour for the Dark theme; dungeon_1 has one only for Default.
            Insert(new Map { Key = "overworld", Color = "#111111" }, new Map { Key = "dungeon_1", Color = "#222222" });
            Insert(new MapThemeColor { Theme = "Dark", Map = "overworld", Color = "#333333" }, new MapThemeColor { Theme = "Default", Map = "dungeon_1", Color = "#444444" });
            var settings = InProcess.Settings();
            settings.SelectedAppTheme = Theme.Dark;

            // With Dark selected, overworld is expected to take its Dark colour #333333 instead of
            // #111111, while dungeon_1 keeps its own #222222 because its only theme colour is for
            // another theme.
            var maps = new MapDatabaseRepository(settings, _sqlite).GetAll().ToDictionary(m => m.Key, m => m.Color);

            Assert.Equal("#333333", maps["overworld"]);
            Assert.Equal("#222222", maps["dungeon_1"]);
        }

        [Fact]
        public async Task UpgradesAreLinkedToItemsAndEquipmentFromOtherTables()
        {
            Insert(new Equipment { Key = "bow" }, new Equipment { Key = "big_bow" });
            Insert(new Item { Key = "feather", Name = "Bird Feather" });
            // big_bow gets three upgrade rows: one naming an item, one naming equipment, and one
            // naming a key found in neither table.
            Insert(new EquipmentUpgrade { Key = "big_bow", ItemKey = "feather", Amount = 2 }, new EquipmentUpgrade { Key = "big_bow", ItemKey = "bow", Amount = 1 },
                new EquipmentUpgrade { Key = "big_bow", ItemKey = "unknown", Amount = 1 });

            var equipment = (await new EquipmentDatabaseRepository(_sqlite).GetAllAsync()).ToDictionary(e => e.Key);

            // The upgrade naming "unknown" is expected to be dropped, and the other two are
            // expected to keep their insertion order.
            Assert.Equal(new[] { "feather", "bow" }, equipment["big_bow"].UpgradeMaterials.Select(u => u.Item.Key));
            // The "bow" material is expected to resolve to the Equipment row, not to an Item.
            Assert.IsType<Equipment>(equipment["big_bow"].UpgradeMaterials[1].Item);
            Assert.Empty(equipment["bow"].UpgradeMaterials);
        }
    }
}
