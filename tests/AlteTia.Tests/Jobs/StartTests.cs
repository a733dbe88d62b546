using System;
using System.Collections.Generic;
using System.IO;
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// The start from the launcher (S0-S4): first start, prompts, migration of the old equipment progress.
    /// </summary>
    public sealed class StartTests
    {
        // A closed loopback port: nothing leaves the machine.
        private static readonly Dictionary<string, string> Offline = new Dictionary<string, string> { ["ALTETIA_SERVER"] = "http://127.0.0.1:9/" };

        [Fact]
        public void FirstStartShowsHomeMenuAndPromptsOnce()
        {
            var data = Path.Combine(Path.GetTempPath(), "altetia-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var app = new AppProcess(dataFolder: data, environment: Offline))
                {
                    var prompts = app.AnswerPrompts();
                    Assert.Contains("Data privacy", prompts);
                    Assert.Contains("Terms of service", prompts);
                    Assert.Contains("Search:", app.Screen);
                    var menu = app.Send("menu");
                    foreach (var entry in new[] { "Checklists", "Equipment", "Enemies", "Settings", "Help", "Information" })
                        Assert.Contains("- " + entry, menu);
                }

                // Saved and accepted: the next start opens on the home screen.
                using (var app = new AppProcess(dataFolder: data, environment: Offline))
                {
                    Assert.Empty(app.AnswerPrompts());
                    Assert.Contains("Search:", app.Send("show"));
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void OldEquipmentProgressOpensTheMigrationFirst()
        {
            var data = Path.Combine(Path.GetTempPath(), "altetia-start-" + Guid.NewGuid().ToString("N"));
            var preferences = Path.Combine(data, ".local", "share", "preferences.json");
            Directory.CreateDirectory(Path.GetDirectoryName(preferences));
            File.WriteAllText(preferences, new JObject { ["EquipmentProgress"] = "{\"sword\":true}" }.ToString());
            try
            {
                using (var app = new AppProcess(dataFolder: data, environment: Offline))
                {
                    Assert.Contains("[Migrate now]", app.Screen);
                    Assert.DoesNotContain("Data privacy", app.Screen);
                    app.Send("tap Migrate now");
                    app.Send("tap Start");
                    Assert.Contains("Data privacy", app.AnswerPrompts());
                }
                var progress = (string)JObject.Parse(File.ReadAllText(preferences))["EquipmentProgress"];
                Assert.Matches("^\\{\"[^\"]+\":\\{\"sword\":true\\}\\}$", progress);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
