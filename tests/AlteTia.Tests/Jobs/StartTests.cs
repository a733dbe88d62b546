/*
 * Starts the app process on an empty or seeded data folder and checks the first screens. On a
 * first start these are the data privacy and terms prompts, then the home menu; a second start
 * over the same folder shows no prompts. When the preferences file holds old equipment progress,
 * the migration screen comes before the prompts. Afterwards the stored progress is nested under a
 * single key.
 */
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// The start from the launcher: first start, prompts, migration of the old equipment progress.
    /// </summary>
    public sealed class StartTests
    {
        [Fact]
        public void FirstStartShowsHomeMenuAndPromptsOnce()
        {
            using (var data = new TempFolder())
            {
                using (var app = new AppProcess(dataFolder: data.Path))
                {
                    // AnswerPrompts returns the texts of the prompts it answered, and is empty
                    // when none appeared.
                    var prompts = app.AnswerPrompts();
                    Assert.Contains("Data privacy", prompts);
                    Assert.Contains("Terms of service", prompts);
                    var menu = app.Send("menu");
                    foreach (var entry in new[] { "Checklists", "Equipment", "Enemies", "Settings", "Help", "Information" })
                        Assert.Contains("- " + entry, menu);
                }

                // Saved and accepted: the next start opens on the home screen.
                using (var app = new AppProcess(dataFolder: data.Path))
                    Assert.Empty(app.AnswerPrompts());
            }
        }

        [Fact]
        public void OldEquipmentProgressOpensTheMigrationFirst()
        {
            using (var data = new TempFolder())
            {
                // Seeds the preferences file with equipment progress as a JSON string of flat
                // entry keys, which is what triggers the migration screen.
                data.Write(".local/share/preferences.json", new JObject { ["EquipmentProgress"] = "{\"sword\":true}" }.ToString());
                using (var app = new AppProcess(dataFolder: data.Path))
                {
                    Assert.Contains("[Migrate now]", app.Screen);
                    // The prompts are held back until the migration has run.
                    Assert.DoesNotContain("Data privacy", app.Screen);
                    app.Send("tap Migrate now");
                    app.Send("tap Start");
                    Assert.Contains("Data privacy", app.AnswerPrompts());
                }
                // After migration the same flat object sits under one key; the pattern accepts any
                // key name.
                Assert.Matches("^\\{\"[^\"]+\":\\{\"sword\":true\\}\\}$", (string)AppProcess.StoredIn(data.Path)["EquipmentProgress"]);
            }
        }
    }
}
