/*
 * Exercises the checklist screens: ticking, searching, filtering, per-list settings, group
 * switches and the More tab. It also checks the statistics of the active mode, the locking and
 * switching of the second mode, copying progress between modes, and deep links. Progress is read
 * back from the stored "Progress" JSON, keyed by mode and then entry ID. Tests that span two
 * starts share one TempFolder, so the later start sees what the earlier one stored. OpenSettings
 * is the common path into a settings cell.
 */
using System;
using System.Text;
using System.Threading;
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// Checklists and modes: ticking and finding entries, statistics, the active mode, mode progress, links.
    /// </summary>
    public sealed class ChecklistTests
    {
        [Fact]
        public void EntriesAreTickedFoundFilteredAndGrouped()
        {
            using (var app = AppProcess.Home())
            {
                // Heart piece 5 is only in the second playthrough.
                Assert.Contains("tabs: [Pieces of Heart]* [Goddess Chests] [Gratitude Crystals] [More]", app.Screen);
                Assert.DoesNotContain("Piece of Heart 5", app.Screen);
                var screen = app.Send("toggle Piece of Heart 3");
                // The first mode has two heart pieces, so one ticked gives 50.00% and "1 / 2".
                Assert.Contains("Pieces of Heart - 50.00%", screen);
                Assert.Contains("1 / 2", screen);
                // Piece of Heart 3 is stored as heartpiece_01 under the mode "First".
                Assert.Equal("{\"First\":{\"heartpiece_01\":true}}", (string)app.Stored()["Progress"]);

                Assert.Contains("On the ledge above the east gate.\nDone ( ) [Guide]\n[Close]", app.Send("tap Piece of Heart 4"));
                app.Send("tap Close");
                // "!undone" and "!done" filter by state rather than by text.
                screen = app.Send("type Search !undone");
                Assert.Contains("- Piece of Heart 4 ( )", screen);
                Assert.DoesNotContain("Piece of Heart 3", screen);
                Assert.Contains("- Piece of Heart 3 (x)", app.Send("type Search !done"));
                app.Send("tap Settings");
                screen = app.Send("tap Not done");
                Assert.DoesNotContain("- Piece of", screen);
                app.Send("tap Close");
                // The chosen filter is stored as its index, 1 here, under the key of the heart
                // piece list.
                Assert.Equal(1, (int)JObject.Parse((string)app.Stored()["ChecklistSettings"])["heartpiece::ShowDoneIndex"]);

                // The group switch ticks the whole region (a switch ignores taps for 200 ms after it is drawn).
                screen = app.Send("tap Goddess Chests");
                // Up to five tries, each after a 300 ms pause. The loop stops as soon as the
                // region shows ticked, so a tap that already landed is not undone by another
                // toggle.
                for (var i = 0; i < 5 && !screen.Contains("# Ancient Cistern (x)"); i++)
                {
                    Thread.Sleep(300);
                    screen = app.Send("toggle Ancient Cistern");
                }
                // Only the entries of the region are ticked; chests elsewhere stay open.
                Assert.Contains("# Ancient Cistern (x)\n- Goddess Chest 9 (x)", screen);
                Assert.Contains("- Goddess Chest 6 ( )", screen);
                Assert.Contains("\"goddesschest_03\":true", (string)app.Stored()["Progress"]);

                // The More tab lists the remaining lists with their counts.
                Assert.Contains("- Bottles\n0 / 2\n- Other\n0 / 2", app.Send("tap More"));
                // Opening a list from More puts it in the fourth tab position.
                Assert.Contains("tabs: [Pieces of Heart] [Goddess Chests] [Gratitude Crystals] [Bottles]*", app.Send("tap Bottles"));
                Assert.Contains("1 / 2", app.Send("toggle Bottle 1"));
                app.Send("tap Gratitude Crystals");
                // The Bottles count is kept after leaving the list.
                Assert.Contains("- Bottles\n1 / 2", app.Send("tap More"));
                screen = app.Send("tap Other");
                Assert.Contains("[Other]*", screen);
                Assert.Contains("# Heart Container ( )", screen);
            }
        }

        [Fact]
        public void StatisticsCountTheActiveModesEntries()
        {
            using (var app = AppProcess.Home())
            {
                app.Send("toggle Piece of Heart 3");
                var screen = app.Open("Statistics");
                // Three lists of three entries each, one ticked: 1 of 9 gives 11.11%, and the
                // heart pieces alone give 33.33%.
                Assert.Contains("- Summary - 11.11%", screen);
                Assert.Contains("Pieces of Heart - 1 / 3 - 33.33%", screen);
                Assert.Contains("Gratitude Crystals - 0 / 3 - 0.00%", screen);
            }
        }

        /// <summary>
        /// Goes to Settings, taps the cell and returns the screen that opens.
        /// </summary>
        private static string OpenSettings(AppProcess app, string cell)
        {
            app.Open("Settings");
            return app.Send("tap " + cell);
        }

        [Fact]
        public void SecondModeIsLockedUntilTheReferralsUnlockIt()
        {
            using (var backend = new BackendProcess())
            using (var data = new TempFolder())
            {
                using (var app = AppProcess.Home(backend.Environment, data.Path))
                {
                    app.Send("toggle Piece of Heart 3");
                    OpenSettings(app, "Active mode");
                    // While locked, choosing the second mode leads to the in-app purchases screen.
                    Assert.StartsWith("In-app purchases", app.Send("tap Second playthrough"));
                    // Ten referrals unlock the second mode on the next start.
                    backend.Refer(app.ShareLinkId(), 10);
                }
                using (var app = AppProcess.Home(backend.Environment, data.Path))
                {
                    // The grant arrives after start, so the test waits for it in secure storage
                    // before using the mode.
                    app.WaitSecureStorage("mode:Second");
                    OpenSettings(app, "Active mode");
                    Assert.Contains("- Active mode\nSecond playthrough", app.Send("tap Second playthrough"));
                    app.Open("Checklists");
                    // The list reloads for the new mode, so the test waits for an entry that only
                    // that mode has.
                    var screen = app.WaitFor("Piece of Heart 5");
                    Assert.Contains("- Piece of Heart 5 ( )", screen);
                    Assert.Contains("0 / 3", screen);
                    Assert.Equal("Second", (string)app.Stored()["ActiveMode"]);
                    // Switching modes leaves the first mode's progress untouched, and the second
                    // mode starts empty.
                    Assert.Equal("{\"First\":{\"heartpiece_01\":true}}", (string)app.Stored()["Progress"]);
                }
            }
        }

        [Fact]
        public void ProgressIsMovedSwappedAndCopiedBetweenModes()
        {
            using (var app = AppProcess.Home())
            {
                app.Send("toggle Piece of Heart 3");
                // Taps an action, confirms it, and returns the stored progress.
                string Change(string button)
                {
                    app.Send("tap " + button);
                    app.Send("tap Yes");
                    return (string)app.Stored()["Progress"];
                }

                Assert.Contains("From mode\n: First playthrough\nTo mode\n: Second playthrough", OpenSettings(app, "Mode progress"));
                // Move empties the source mode into the target mode.
                Assert.Equal("{\"First\":{},\"Second\":{\"heartpiece_01\":true}}", Change("Move"));
                // First is now empty, so its heart pieces show 0 / 2.
                Assert.Contains("0 / 2", app.Open("Checklists"));
                app.Send("toggle Piece of Heart 4");

                OpenSettings(app, "Mode progress");
                // Before the swap, First holds heartpiece_02 and Second holds heartpiece_01; Swap
                // exchanges them.
                Assert.Equal("{\"First\":{\"heartpiece_01\":true},\"Second\":{\"heartpiece_02\":true}}", Change("Swap"));
                app.Send("tap Mode progress");
                // Copy replaces Second with First's progress, so heartpiece_02 is gone rather than
                // merged.
                Assert.Equal("{\"First\":{\"heartpiece_01\":true},\"Second\":{\"heartpiece_01\":true}}", Change("Copy"));
                app.Send("tap Mode progress");
                app.Send("pick To mode First playthrough");
                // With First as both source and target, Move leaves the progress unchanged.
                Assert.Equal("{\"First\":{\"heartpiece_01\":true},\"Second\":{\"heartpiece_01\":true}}", Change("Move"));
            }
        }

        [Fact]
        public void LinksAndShortcutsOpenTheirScreensOverTheHome()
        {
            using (var data = new TempFolder())
            {
                data.Answer();
                // Starts the app on a link, waits for its text, and gives navigation 1.5 s to
                // settle. It then returns the linked screen followed by the screen under it after
                // back.
                string Settled(string url, string text)
                {
                    using (var app = new AppProcess(url, data.Path))
                    {
                        app.WaitFor(text);
                        Thread.Sleep(1500);
                        return app.Send("show") + app.Send("back");
                    }
                }

                const string home = "tabs: [Pieces of Heart]* [Goddess Chests] [Gratitude Crystals] [More]\n";
                // A checklist link lands on the home screen itself.
                Assert.Contains(home, Settled("content://com.ZalvaVex.AlteTia/Checklists", "[More]"));
                Assert.Contains("tabs: [Pieces of Heart] [Goddess Chests]* [Gratitude Crystals] [More]\n",
                    Settled("mvx://checklist/?list=goddesschest&entry=goddesschest_03", "[Goddess Chests]*"));
                Assert.Contains(home, Settled("content://com.ZalvaVex.AlteTia/Settings", "Active mode"));
                var screens = Settled("mvx://enemies/?kind=Boss", "[Bosses]*");
                Assert.Contains("tabs: [Normal] [Bosses]* [Strategies]\n", screens);
                // Back from a linked screen reaches the home screen.
                Assert.Contains(home, screens);
                // The caption travels as UTF-8 bytes in Base64, and the screen shows it decoded.
                var caption = Convert.ToBase64String(Encoding.UTF8.GetBytes("Seen from the shore"));
                Assert.StartsWith("Image\nSeen from the shore", Settled("mvx://image/?image=Icon_Fallback.png&caption=" + caption, "Seen from"));
            }
        }
    }
}
