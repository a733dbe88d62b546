/*
 * Checks the app's reference pages through AppProcess: equipment and items, enemies, leaderboards,
 * the speedrun timer, and the guides and tips that need a referral grant. Only the leaderboard and
 * guide tests start a BackendProcess and hand its Environment to the app; the others run on the
 * content shipped with it. Screens are checked as text, with regular expressions where a value
 * such as a time or a relative date varies.
 */
using System.Text.RegularExpressions;
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// Reference content: equipment and items, enemies, guides and tips (locked), the speedrun timer, leaderboards.
    /// </summary>
    public sealed class ContentTests
    {
        /// <summary>
        /// Ticking an item also ticks the materials it is made from, and the tick is stored per
        /// mode.
        /// </summary>
        [Fact]
        public void EquipmentTickCascadesToMaterialsAndIsStored()
        {
            using (var app = AppProcess.Home())
            {
                Assert.Contains("tabs: [Upgrades]* [Items]", app.Open("Equipment"));
                app.WaitFor("0 / 5");
                // Ticking the shield ticks three shield entries along its chain while an unrelated
                // entry stays unticked, so the counter goes from 0 / 5 to 3 / 5.
                var screen = app.Send("toggle Braced Shield");
                Assert.Equal(3, Regex.Matches(screen, @"Shield .*\(x\)").Count);
                Assert.Contains("- Beetle First Dungeon ( )", screen);
                Assert.Contains("3 / 5", screen);
                // EquipmentProgress is a JSON string keyed by mode and then by item id, so the
                // material ticked with the shield is true under the first mode.
                var stored = JObject.Parse((string)app.Stored()["EquipmentProgress"]);
                Assert.True((bool)stored["First"]["wooden_shield"]);

                // Unticking a material unticks everything made from it.
                Assert.Contains("0 / 5", app.Send("toggle Wooden Shield"));

                // Hiding the Gear category in the settings removes its heading while Shields
                // stays.
                app.Send("tap Settings");
                app.Send("toggle Gear");
                screen = app.Send("tap Close");
                Assert.Contains("# Shields", screen);
                Assert.DoesNotContain("# Gear", screen);

                // A material's name finds the equipment that needs it.
                screen = app.Send("type Search jelly");
                // The word matches a material of one shield but not of the other.
                Assert.Contains("- Braced Shield", screen);
                Assert.DoesNotContain("Banded Shield Ancient", screen);

                app.Send("tap Items");
                // Each item shows its value on the next line.
                Assert.Contains("- Amber Relic\n30\n", app.WaitFor("Amber Relic"));
                screen = app.Send("type Search ore");
                Assert.Contains("- Eldin Ore", screen);
                Assert.DoesNotContain("Amber Relic", screen);
            }
        }

        [Fact]
        public void EnemiesShowNormalBossAndStrategyTabsWithSearch()
        {
            using (var app = AppProcess.Home())
            {
                app.Open("Enemies");
                var screen = app.WaitFor("Green Blob");
                Assert.Contains("tabs: [Normal]* [Bosses] [Strategies]", screen);
                // Normal enemies are grouped under headings with health points below each name,
                // and bosses are kept off this tab.
                Assert.Matches(@"# Beasts\n- Forest Wolf\nHealth points: 6\n(.*\n)*# Other\n- Green Blob", screen);
                Assert.DoesNotContain("Stone Guardian", screen);

                // The search reaches the drops.
                screen = app.Send("type Search claw");
                Assert.Contains("- Forest Wolf", screen);
                Assert.DoesNotContain("Green Blob", screen);

                // The Bosses tab shows only bosses.
                screen = app.Send("tap Bosses");
                Assert.Contains("- Stone Guardian\nHealth points: 40", screen);
                Assert.DoesNotContain("Forest Wolf", screen);

                screen = app.Send("tap Strategies");
                Assert.Contains("strike the glowing stone", screen);
                // The strategy text is filtered by the search too, and "wolf" does not match it.
                Assert.DoesNotContain("glowing", app.Send("type Search wolf"));
            }
        }

        [Fact]
        public void LeaderboardShowsTheServersEntriesAndOpensTheRun()
        {
            using (var backend = new BackendProcess())
            using (var app = AppProcess.Home(backend.Environment))
            {
                app.Open("Leaderboards");
                var screen = app.WaitFor("Tobi Lenz");
                Assert.Contains("tabs: [Any% (Wii)]* [100% (Wii)]", screen);
                // The run date is relative, so any number of years is accepted; an emulator run is
                // marked [E].
                Assert.Matches(@"- 1 Tobi Lenz 41m 07s 250ms\nConsole \d+ years ago\n- 2 Ana Ruiz", screen);
                Assert.Contains("- 3 Kai Moreno 1h 02m 30s\nEmulator [E]", screen);

                // Tapping a run opens the link stored with it, and the two runs open different
                // kinds of link.
                Assert.Contains("opened: https://video.example/run002", app.Send("tap Ana Ruiz"));
                Assert.Contains("opened: https://www.speedrun.com/sample-game/run/run001", app.Send("tap Tobi Lenz"));
                // The other category lists none of the first category's runs.
                Assert.DoesNotContain("Tobi Lenz", app.Send("tap 100% (Wii)"));
            }
            // This start gets no server environment, and the backend is already stopped, so
            // loading fails.
            using (var app = AppProcess.Home())
            {
                app.Open("Leaderboards");
                app.WaitFor("Connection refused");
            }
        }

        [Fact]
        public void SpeedrunTimerStepsUndoesPausesAndConfirmsLeaving()
        {
            using (var app = AppProcess.Home())
            {
                app.Open("Speedrun");
                app.Send("pick Category Any%");
                // Four splits, all at zero before the run starts.
                Assert.Contains("[Start run]\n- Start 0:00.0\n- Beetle 0:00.0\n- First Dungeon 0:00.0\n- Finish 0:00.0", app.Send("tap Select run"));
                // While the timer ticks the host waits its longest (20 s) for the app to go idle.
                Assert.Matches(@"\[Next step\]\n- Start 0:[12]\d\.\d\n", app.Send("tap Start run"));
                // The time shown on pause is kept for a later comparison.
                var paused = Regex.Match(app.Send("tap Pause"), @"\n(0:\d\d\.\d)\n\[Undo\] \[Continue\]").Groups[1].Value;
                // The run starts on Start; two steps reach First Dungeon, Undo goes back to
                // Beetle, the next step reaches First Dungeon again and the one after that reaches
                // Finish, which brings the Finish button.
                app.Send("tap Next step");
                app.Send("tap Next step");
                app.Send("tap Undo");
                var screen = app.Send("tap Next step");
                Assert.Contains("[Next step]", screen);
                // While paused, the steps leave the time as it was, so the pause value is still
                // shown.
                Assert.Contains("\n" + paused + "\n", screen);
                Assert.Contains("[Finish]", app.Send("tap Next step"));

                // 40 s or so in: minutes are whole minutes gone, not rounded.
                Assert.Matches(@"\n0:[3-5]\d\.\d\n\[Undo\] \[Pause\]", app.Send("tap Continue"));
                // Leaving a running run asks first, and Yes leaves the page.
                Assert.Contains("A run is in progress. Go back and discard it?", app.Send("back"));
                Assert.DoesNotContain("Speedrun", app.Send("tap Yes"));
            }
        }

        [Fact]
        public void GuidesAndTipsOpenOnlyWithTheReferralGrant()
        {
            using (var backend = new BackendProcess())
            using (var data = new TempFolder())
            {
                using (var app = AppProcess.Home(backend.Environment, data.Path))
                {
                    var menu = app.Send("menu");
                    Assert.Contains("- Guides\n🔒 Locked", menu);
                    Assert.Contains("- Tips and tricks\n🔒 Locked", menu);
                    // A locked entry leads to the in-app purchases page.
                    Assert.StartsWith("In-app purchases", app.Send("tap Guides"));
                    // Ten referrals for this link's id are enough for the grant.
                    backend.Refer(app.ShareLinkId(), 10);
                }
                // One start asks the server and stores the grant, the next builds the menu with it.
                using (var app = new AppProcess(dataFolder: data.Path, environment: backend.Environment))
                    app.WaitSecureStorage("viewModel:TipsAndTricksViewModel");
                using (var app = AppProcess.Home(backend.Environment, data.Path))
                {
                    Assert.DoesNotContain("Locked", app.Send("menu"));
                    Assert.Contains("- Beginner's guide", app.Send("tap Guides"));
                    var screen = app.Send("tap Beginner's guide");
                    // The title comes from its resx reference, the text from the embedded guide.
                    Assert.Contains("web: Beginner's guide Beginner's guide Open Checklists from the menu", screen);
                    // No unresolved resource reference may show.
                    Assert.DoesNotContain("resx:", screen);

                    app.Open("Tips and tricks");
                    // Tips are listed in this order; the search matches a tip's text, not only its
                    // title.
                    Assert.Matches(@"- Search by progress\n.*\n- Two playthroughs\n.*\n- Upgrade chains", app.WaitFor("Upgrade chains"));
                    screen = app.Send("type Search upgraded item");
                    Assert.Contains("- Upgrade chains", screen);
                    Assert.DoesNotContain("Two playthroughs", screen);
                }
            }
        }
    }
}
