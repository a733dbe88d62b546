/*
 * Checks checklist rules in process. The first test checks that a group's done switch reaches its
 * entries. The second checks how ChecklistHelper builds tabs from map entries, collectable groups
 * and their display rows, all held in a temporary SQLite database. That test fills the three
 * tables and sets progress for two modes. It then reads back the tab order, each tab's entries and
 * which entries are done.
 */
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Tests.Data;
using AlteTia.Tests.Harness;
using Xunit;

namespace AlteTia.Tests.Rules
{
    /// <summary>
    /// Rules the checklists rest on: group switches, tab contents.
    /// </summary>
    public sealed class ChecklistRulesTests
    {
        [Fact]
        public void GroupSwitchSetsEveryEntryAndIsOnOnlyWhenAllAreDone()
        {
            var entries = new[] { new MapEntry { Key = "a" }, new MapEntry { Key = "b" } };
            var group = new MapEntryGroup("region");
            foreach (var entry in entries)
                group.Add(entry);

            // Setting the group marks every entry in it.
            group.IsDone = true;
            Assert.All(entries, e => Assert.True(e.IsDone));
            // The group reads as done only while all its entries are; one undone entry turns it
            // off.
            entries[1].IsDone = false;
            Assert.False(group.IsDone);
        }

        [Fact]
        public async Task TabsListTheActiveModesEntriesOfTheirTypesFilteredAndCombined()
        {
            using (var home = new TempFolder(home: true))
            {
                // The database lives under the temporary home folder; connections are closed at
                // the end before the folder is disposed.
                var sqlite = new TestSQLiteService(home.Path);
                var db = sqlite.GetConnection(Core.DependencyServices.Database.Data);
                db.CreateTable<MapEntry>();
                // Only a is expected in the west tab: b is in region east, which the display row
                // filters out, and c belongs to mode Second. Key k appears twice.
                db.InsertAll(new[]
                {
                    new MapEntry { Key = "a", Type = "chest", Region = "west", Mode = "First" }, new MapEntry { Key = "b", Type = "chest", Region = "east", Mode = "First" },
                    new MapEntry { Key = "c", Type = "chest", Region = "west", Mode = "Second" }, new MapEntry { Key = "k", Type = "crystal", Mode = "First" },
                    new MapEntry { Key = "k", Type = "crystal", Mode = "First" }, new MapEntry { Key = "d", Type = "bottle", Mode = "First" },
                });
                db.CreateTable<CollectableGroups>();
                // In group other, crystals (TypeOrder 1) come before bottles (TypeOrder 2);
                // CombineKeys on crystals is expected to show the two k rows once in the tab.
                db.InsertAll(new[]
                {
                    new CollectableGroups { GroupKey = "west", Type = "chest", TypeOrder = 1 }, new CollectableGroups { GroupKey = "other", Type = "bottle", TypeOrder = 2 },
                    new CollectableGroups { GroupKey = "other", Type = "crystal", TypeOrder = 1, CombineKeys = true },
                });
                db.CreateTable<CollectableGroupsDisplay>();
                // GroupOrder puts other (1) before west (2), which gives the expected tab order.
                db.InsertAll(new[]
                {
                    new CollectableGroupsDisplay { GroupKey = "west", GroupOrder = 2, FilterBy = "region", FilterValue = "west" },
                    new CollectableGroupsDisplay { GroupKey = "other", GroupOrder = 1 },
                });
                var settings = InProcess.Settings();
                // Progress is kept per mode: k is done in First, but a is done only in Second, so
                // a counts as undone here.
                settings.Progress = "{\"First\":{\"k\":true},\"Second\":{\"a\":true}}";

                var (entries, tabs) = await ChecklistHelper.PrepareChecklistContent(settings, new MapEntryDatabaseRepository(settings, sqlite),
                    new CollectableGroupsDisplayDatabaseRepository(sqlite), new CollectableGroupsDatabaseRepository(sqlite));

                Assert.Equal(new[] { "other", "west" }, tabs.Keys.Select(k => k.GroupKey));
                Assert.Equal(new[] { "k", "d" }, tabs.Values.First().Select(e => e.Key));
                Assert.Equal(new[] { "a" }, tabs.Values.Last().Select(e => e.Key));
                // Both k rows in the full entry list are done, while the tab lists k only once.
                Assert.Equal(new[] { "k", "k" }, entries.Where(e => e.IsDone).Select(e => e.Key));
                sqlite.CloseAllConnections();
            }
        }
    }
}
