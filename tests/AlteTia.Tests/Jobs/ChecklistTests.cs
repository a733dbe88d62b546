using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// Checklists and modes (J1, J2, J10, J11, J21): ticking and finding entries, statistics, the active mode, mode progress, links.
    /// </summary>
    public sealed class ChecklistTests
    {
        // A closed loopback port: nothing leaves the machine.
        private static readonly Dictionary<string, string> Offline = new Dictionary<string, string> { ["ALTETIA_SERVER"] = "http://127.0.0.1:9/" };

        private static string Stored(AppProcess app, string key, string file = "preferences.json")
        {
            var path = Path.Combine(app.DataFolder, ".local", "share", file);
            return File.Exists(path) ? (string)JObject.Parse(File.ReadAllText(path))[key] : null;
        }

        private static AppProcess Home(string url = null, IDictionary<string, string> environment = null, string dataFolder = null)
        {
            var app = new AppProcess(url, dataFolder, environment ?? Offline);
            app.AnswerPrompts();
            return app;
        }

        [Fact]
        public void EntriesAreTickedFoundFilteredAndGrouped()
        {
            using (var app = Home())
            {
                // Heart piece 5 is only in the second playthrough.
                Assert.Contains("tabs: [Pieces of Heart]* [Goddess Chests] [Gratitude Crystals] [More]", app.Screen);
                Assert.DoesNotContain("Piece of Heart 5", app.Screen);
                var screen = app.Send("toggle Piece of Heart 3");
                Assert.Contains("Pieces of Heart - 50.00%", screen);
                Assert.Contains("1 / 2", screen);
                Assert.Equal("{\"First\":{\"heartpiece_01\":true}}", Stored(app, "Progress"));

                Assert.Contains("On the ledge above the east gate.\nDone ( ) [Guide]\n[Close]", app.Send("tap Piece of Heart 4"));
                app.Send("tap Close");
                screen = app.Send("type Search !undone");
                Assert.Contains("- Piece of Heart 4 ( )", screen);
                Assert.DoesNotContain("Piece of Heart 3", screen);
                app.Send("type Search !done");
                app.Send("tap Settings");
                screen = app.Send("tap Not done");
                Assert.DoesNotContain("- Piece of", screen);
                app.Send("tap Close");
                Assert.Equal(1, (int)JObject.Parse(Stored(app, "ChecklistSettings"))["heartpiece::ShowDoneIndex"]);

                // The group switch ticks the whole region (a switch ignores taps for 200 ms after it is drawn).
                screen = app.Send("tap Goddess Chests");
                for (var i = 0; i < 5 && !screen.Contains("# Ancient Cistern (x)"); i++)
                {
                    Thread.Sleep(300);
                    screen = app.Send("toggle Ancient Cistern");
                }
                Assert.Contains("# Ancient Cistern (x)\n- Goddess Chest 9 (x)", screen);
                Assert.Contains("- Goddess Chest 6 ( )", screen);
                Assert.Contains("\"goddesschest_03\":true", Stored(app, "Progress"));

                Assert.Contains("- Bottles\n0 / 2\n- Other\n0 / 2", app.Send("tap More"));
                Assert.Contains("tabs: [Pieces of Heart] [Goddess Chests] [Gratitude Crystals] [Bottles]*", app.Send("tap Bottles"));
                Assert.Contains("1 / 2", app.Send("toggle Bottle 1"));
                app.Send("tap Gratitude Crystals");
                Assert.Contains("- Bottles\n1 / 2", app.Send("tap More"));
                screen = app.Send("tap Other");
                Assert.Contains("[Other]*", screen);
                Assert.Contains("# Heart Container ( )", screen);
            }
        }

        [Fact]
        public void StatisticsCountTheActiveModesEntries()
        {
            using (var app = Home())
            {
                app.Send("toggle Piece of Heart 3");
                app.Send("menu");
                var screen = app.Send("tap Statistics");
                Assert.Contains("- Summary - 11.11%", screen);
                Assert.Contains("Pieces of Heart - 1 / 3 - 33.33%", screen);
                Assert.Contains("Gratitude Crystals - 0 / 3 - 0.00%", screen);
            }
        }

        private static string OpenSettings(AppProcess app, string cell)
        {
            app.Send("menu");
            app.Send("tap Settings");
            return app.Send("tap " + cell);
        }

        [Fact]
        public void SecondModeIsLockedUntilTheReferralsUnlockIt()
        {
            var data = Path.Combine(Path.GetTempPath(), "altetia-mode-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var backend = new BackendProcess())
                {
                    string id;
                    using (var app = Home(environment: backend.Environment, dataFolder: data))
                    {
                        app.Send("toggle Piece of Heart 3");
                        OpenSettings(app, "Active mode");
                        Assert.StartsWith("In-app purchases", app.Send("tap Second playthrough"));
                        app.Send("menu");
                        app.Send("tap Information");
                        id = Regex.Match(app.Send("tap Share"), @"\?id=([0-9a-f-]+)").Groups[1].Value;
                    }

                    // Ten referrals unlock the second mode on the next start.
                    File.WriteAllText(Path.Combine(backend.DataFolder, "affiliates.json"), new JObject { [id] = 10 }.ToString());
                    using (var app = Home(environment: backend.Environment, dataFolder: data))
                    {
                        for (var i = 0; i < 100 && Stored(app, "PurchasedUnlocks", "securestorage.json")?.Contains("mode:Second") != true; i++)
                            Thread.Sleep(200);
                        OpenSettings(app, "Active mode");
                        Assert.Contains("- Active mode\nSecond playthrough", app.Send("tap Second playthrough"));
                        app.Send("menu");
                        app.Send("tap Checklists");
                        var screen = app.WaitFor("Piece of Heart 5");
                        Assert.Contains("- Piece of Heart 5 ( )", screen);
                        Assert.Contains("0 / 3", screen);
                        Assert.Equal("Second", Stored(app, "ActiveMode"));
                        Assert.Equal("{\"First\":{\"heartpiece_01\":true}}", Stored(app, "Progress"));
                    }
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void ProgressIsMovedSwappedAndCopiedBetweenModes()
        {
            using (var app = Home())
            {
                app.Send("toggle Piece of Heart 3");
                string Change(string button)
                {
                    app.Send("tap " + button);
                    app.Send("tap Yes");
                    return Stored(app, "Progress");
                }

                Assert.Contains("From mode\n: First playthrough\nTo mode\n: Second playthrough", OpenSettings(app, "Mode progress"));
                Assert.Equal("{\"First\":{},\"Second\":{\"heartpiece_01\":true}}", Change("Move"));
                app.Send("menu");
                Assert.Contains("0 / 2", app.Send("tap Checklists"));
                app.Send("toggle Piece of Heart 4");

                OpenSettings(app, "Mode progress");
                Assert.Equal("{\"First\":{\"heartpiece_01\":true},\"Second\":{\"heartpiece_02\":true}}", Change("Swap"));
                app.Send("tap Mode progress");
                Assert.Equal("{\"First\":{\"heartpiece_01\":true},\"Second\":{\"heartpiece_01\":true}}", Change("Copy"));
            }
        }

        [Fact]
        public void LinksAndShortcutsOpenTheirScreensOverTheHome()
        {
            var data = Path.Combine(Path.GetTempPath(), "altetia-links-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, ".local", "share"));
            File.WriteAllText(Path.Combine(data, ".local", "share", "preferences.json"),
                "{\"TermsOfServiceAccepted\":\"True\",\"DataPrivacySettingsShown\":\"True\",\"AndroidNavigationTutorialShown\":\"True\"}");
            string Settled(string url, string text)
            {
                using (var app = new AppProcess(url, data, Offline))
                {
                    app.WaitFor(text);
                    Thread.Sleep(1500);
                    return app.Send("show") + app.Send("back");
                }
            }

            try
            {
                const string home = "tabs: [Pieces of Heart]* [Goddess Chests] [Gratitude Crystals] [More]\n";
                Assert.Contains(home, Settled("content://com.ZalvaVex.AlteTia/Checklists", "[More]"));
                Assert.Contains("tabs: [Pieces of Heart] [Goddess Chests]* [Gratitude Crystals] [More]\n",
                    Settled("mvx://checklist/?list=goddesschest&entry=goddesschest_03", "[Goddess Chests]*"));
                Assert.Contains(home, Settled("content://com.ZalvaVex.AlteTia/Settings", "Active mode"));
                var screens = Settled("mvx://enemies/?kind=Boss", "[Bosses]*");
                Assert.Contains("tabs: [Normal] [Bosses]* [Strategies]\n", screens);
                Assert.Contains(home, screens);
                var caption = Convert.ToBase64String(Encoding.UTF8.GetBytes("Seen from the shore"));
                Assert.StartsWith("Image\nSeen from the shore", Settled("mvx://image/?image=Icon_Fallback.png&caption=" + caption, "Seen from"));
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
