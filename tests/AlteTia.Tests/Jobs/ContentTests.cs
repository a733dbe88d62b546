using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// Reference content (J3-J8): equipment and items, enemies, guides and tips (locked), the speedrun timer, leaderboards.
    /// </summary>
    public sealed class ContentTests
    {
        // A closed loopback port: nothing leaves the machine.
        private static readonly Dictionary<string, string> Offline = new Dictionary<string, string> { ["ALTETIA_SERVER"] = "http://127.0.0.1:9/" };

        private static AppProcess OpenFromMenu(string entry, IDictionary<string, string> environment = null, string dataFolder = null)
        {
            var app = new AppProcess(dataFolder: dataFolder, environment: environment ?? Offline);
            app.AnswerPrompts();
            app.Send("menu");
            app.Send("tap " + entry);
            return app;
        }

        [Fact]
        public void EquipmentTickCascadesToMaterialsAndIsStored()
        {
            using (var app = OpenFromMenu("Equipment"))
            {
                Assert.Contains("tabs: [Upgrades]* [Items]", app.Screen);
                app.WaitFor("0 / 5");
                var screen = app.Send("toggle Braced Shield");
                Assert.Equal(3, Regex.Matches(screen, @"Shield .*\(x\)").Count);
                Assert.Contains("- Beetle First Dungeon ( )", screen);
                Assert.Contains("3 / 5", screen);
                var stored = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(app.DataFolder, ".local", "share", "preferences.json")))["EquipmentProgress"]);
                Assert.True((bool)stored["First"]["wooden_shield"]);

                // Unticking a material unticks everything made from it.
                Assert.Contains("0 / 5", app.Send("toggle Wooden Shield"));

                app.Send("tap Settings");
                app.Send("toggle Gear");
                screen = app.Send("tap Close");
                Assert.Contains("# Shields", screen);
                Assert.DoesNotContain("# Gear", screen);

                // A material's name finds the equipment that needs it.
                screen = app.Send("type Search jelly");
                Assert.Contains("- Braced Shield", screen);
                Assert.DoesNotContain("Banded Shield Ancient", screen);

                app.Send("tap Items");
                Assert.Contains("- Amber Relic\n30\n", app.WaitFor("Amber Relic"));
                screen = app.Send("type Search ore");
                Assert.Contains("- Eldin Ore", screen);
                Assert.DoesNotContain("Amber Relic", screen);
            }
        }

        [Fact]
        public void EnemiesShowNormalBossAndStrategyTabsWithSearch()
        {
            using (var app = OpenFromMenu("Enemies"))
            {
                var screen = app.WaitFor("Green Blob");
                Assert.Contains("tabs: [Normal]* [Bosses] [Strategies]", screen);
                Assert.Matches(@"# Beasts\n- Forest Wolf\nHealth points: 6\n(.*\n)*# Other\n- Green Blob", screen);
                Assert.DoesNotContain("Stone Guardian", screen);

                // The search reaches the drops.
                screen = app.Send("type Search claw");
                Assert.Contains("- Forest Wolf", screen);
                Assert.DoesNotContain("Green Blob", screen);

                screen = app.Send("tap Bosses");
                Assert.Contains("- Stone Guardian\nHealth points: 40", screen);
                Assert.DoesNotContain("Forest Wolf", screen);

                screen = app.Send("tap Strategies");
                Assert.Contains("strike the glowing stone", screen);
                Assert.DoesNotContain("glowing", app.Send("type Search wolf"));
            }
        }

        [Fact]
        public void LeaderboardShowsTheServersEntriesAndOpensTheRun()
        {
            using (var backend = new BackendProcess())
            using (var app = OpenFromMenu("Leaderboards", backend.Environment))
            {
                var screen = app.WaitFor("Tobi Lenz");
                Assert.Contains("tabs: [Any% (Wii)]* [100% (Wii)]", screen);
                Assert.Matches(@"- 1 Tobi Lenz 41m 07s 250ms\nConsole \d+ years ago\n- 2 Ana Ruiz", screen);
                Assert.Contains("- 3 Kai Moreno 1h 02m 30s\nEmulator [E]", screen);

                Assert.Contains("opened: https://video.example/run002", app.Send("tap Ana Ruiz"));
                Assert.Contains("opened: https://www.speedrun.com/sample-game/run/run001", app.Send("tap Tobi Lenz"));
                Assert.DoesNotContain("Tobi Lenz", app.Send("tap 100% (Wii)"));
            }
        }

        [Fact]
        public void SpeedrunTimerStepsUndoesPausesAndConfirmsLeaving()
        {
            using (var app = OpenFromMenu("Speedrun"))
            {
                app.Send("pick Category Any%");
                Assert.Contains("[Start run]\n- Start 0:00.0\n- Beetle 0:00.0\n- First Dungeon 0:00.0\n- Finish 0:00.0", app.Send("tap Select run"));
                // While the timer ticks the host waits its longest (20 s) for the app to go idle.
                Assert.Matches(@"\[Next step\]\n- Start 0:[12]\d\.\d\n", app.Send("tap Start run"));
                var paused = Regex.Match(app.Send("tap Pause"), @"\n(0:\d\d\.\d)\n\[Undo\] \[Continue\]").Groups[1].Value;
                app.Send("tap Next step");
                app.Send("tap Next step");
                app.Send("tap Undo");
                var screen = app.Send("tap Next step");
                Assert.Contains("[Next step]", screen);
                Assert.Contains("\n" + paused + "\n", screen);
                Assert.Contains("[Finish]", app.Send("tap Next step"));

                // 40 s or so in: minutes are whole minutes gone, not rounded.
                Assert.Matches(@"\n0:[3-5]\d\.\d\n\[Undo\] \[Pause\]", app.Send("tap Continue"));
                Assert.Contains("A run is in progress. Go back and discard it?", app.Send("back"));
                Assert.DoesNotContain("Speedrun", app.Send("tap Yes"));
            }
        }

        /// <summary>
        /// Shows the menu entry locked and leading to the store, then earns the referral grant as a user does: the personal link
        /// from "Share app", ten installs counted by the server (its affiliates.json), a start that asks the server and stores the
        /// grant; the start after that builds the menu with the grant and is handed on.
        /// </summary>
        private static void WithReferralGrant(string entry, string unlock, Action<AppProcess> use)
        {
            var data = Path.Combine(Path.GetTempPath(), "altetia-content-" + Guid.NewGuid().ToString("N"));
            var store = Path.Combine(data, ".local", "share", "securestorage.json");
            try
            {
                using (var backend = new BackendProcess())
                {
                    using (var app = OpenFromMenu(entry, backend.Environment, data))
                    {
                        Assert.StartsWith("In-app purchases", app.Screen);
                        Assert.Contains("- " + entry + "\n🔒 Locked", app.Send("menu"));
                        app.Send("tap Information");
                        var id = Regex.Match(app.Send("tap Share app"), "id=([0-9a-f-]{36})").Groups[1].Value;
                        File.WriteAllText(Path.Combine(backend.DataFolder, "affiliates.json"), new JObject { [id] = 10 }.ToString());
                    }
                    using (new AppProcess(dataFolder: data, environment: backend.Environment))
                        for (var tries = 0; !File.Exists(store) || !File.ReadAllText(store).Contains(unlock); tries++)
                        {
                            Assert.True(tries < 100, "No referral grant stored");
                            Thread.Sleep(100);
                        }
                    using (var app = new AppProcess(dataFolder: data, environment: backend.Environment))
                    {
                        app.AnswerPrompts();
                        Assert.DoesNotContain("Locked", app.Send("menu"));
                        use(app);
                    }
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void GuidesOpenOnlyWithTheReferralGrant() => WithReferralGrant("Guides", "viewModel:GuideSelectionViewModel", app =>
        {
            Assert.Contains("- Beginner's guide", app.Send("tap Guides"));
            var screen = app.Send("tap Beginner's guide");
            // The title comes from its resx reference, the text from the embedded guide.
            Assert.Contains("web: Beginner's guide Beginner's guide Open Checklists from the menu", screen);
            Assert.DoesNotContain("resx:", screen);
        });

        [Fact]
        public void TipsAndTricksOpenOnlyWithTheReferralGrant() => WithReferralGrant("Tips and tricks", "viewModel:TipsAndTricksViewModel", app =>
        {
            app.Send("tap Tips and tricks");
            Assert.Matches(@"- Search by progress\n.*\n- Two playthroughs\n.*\n- Upgrade chains", app.WaitFor("Upgrade chains"));
            var screen = app.Send("type Search upgraded item");
            Assert.Contains("- Upgrade chains", screen);
            Assert.DoesNotContain("Two playthroughs", screen);
        });
    }
}
