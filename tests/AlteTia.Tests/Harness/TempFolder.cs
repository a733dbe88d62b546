using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace AlteTia.Tests.Harness
{
    /// <summary>
    /// A fresh folder with Documents/ in it, deleted on Dispose; with home set it is HOME until then, as the data folder is for the app.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        readonly bool _home;

        public TempFolder(bool home = false)
        {
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "Documents"));
            if (_home = home)
                Environment.SetEnvironmentVariable("HOME", Path);
        }

        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "altetia-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Writes a file below the folder; returns its path.</summary>
        public string Write(string file, string content)
        {
            var path = System.IO.Path.Combine(Path, file);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Stores the app's preferences with the start prompts answered, and the given values.</summary>
        public void Answer(JObject values = null)
        {
            var preferences = new JObject { ["TermsOfServiceAccepted"] = "True", ["DataPrivacySettingsShown"] = "True", ["AndroidNavigationTutorialShown"] = "True" };
            preferences.Merge(values);
            Write(".local/share/preferences.json", preferences.ToString());
        }

        public void Dispose()
        {
            if (_home)
                Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(Path, true);
        }
    }
}
