using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AlteTia.Tests.Harness
{
    /// <summary>
    /// The app started through the headless launcher (stubs/AndroidHost) in its own data folder, driven by screen commands.
    /// </summary>
    public sealed class AppProcess : IDisposable
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);

        /// <summary>The servers on a closed loopback port: nothing leaves the machine.</summary>
        public static readonly Dictionary<string, string> Offline = new Dictionary<string, string> { ["ALTETIA_SERVER"] = "http://127.0.0.1:9/" };

        readonly Process _process;
        readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        readonly StringBuilder _errors = new StringBuilder();
        readonly bool _ownDataFolder;

        public AppProcess(string url = null, string dataFolder = null, IDictionary<string, string> environment = null)
        {
            _ownDataFolder = dataFolder == null;
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "altetia-test-" + Guid.NewGuid().ToString("N"));
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            info.ArgumentList.Add(HostDll());
            if (url != null)
                info.ArgumentList.Add(url);
            info.Environment["ALTETIA_DATA"] = DataFolder;
            foreach (var pair in environment ?? Offline)
                info.Environment[pair.Key] = pair.Value;
            _process = Process.Start(info);
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) _lines.Add(e.Data); else _lines.CompleteAdding(); };
            _process.ErrorDataReceived += (s, e) => { lock (_errors) _errors.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            Screen = ReadScreen("start");
        }

        /// <summary>The app's data folder (its HOME).</summary>
        public string DataFolder { get; }

        /// <summary>The last screen printed, without its closing "---" line.</summary>
        public string Screen { get; private set; }

        /// <summary>Sends a command line and returns the screen printed after it.</summary>
        public string Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            return Screen = ReadScreen(command);
        }

        /// <summary>Starts the app (offline unless the environment says otherwise) and answers the start prompts.</summary>
        public static AppProcess Home(IDictionary<string, string> environment = null, string dataFolder = null)
        {
            var app = new AppProcess(null, dataFolder, environment);
            app.AnswerPrompts();
            return app;
        }

        /// <summary>Opens the menu and taps the entry.</summary>
        public string Open(string entry)
        {
            Send("menu");
            return Send("tap " + entry);
        }

        /// <summary>The id in the share link (Information, Share app).</summary>
        public string ShareLinkId()
        {
            Open("Information");
            var link = System.Text.RegularExpressions.Regex.Match(Send("tap Share app"), "https://apps\\.example/altetia/\\?id=([0-9a-f-]{36})");
            return link.Success ? link.Groups[1].Value : throw new InvalidOperationException("No share link:\n" + Screen);
        }

        /// <summary>The values stored in a data folder's file (.local/share/preferences.json, securestorage.json); empty while there is none.</summary>
        public static JObject StoredIn(string dataFolder, string file = "preferences.json") =>
            Path.Combine(dataFolder, ".local", "share", file) is var path && File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();

        public JObject Stored(string file = "preferences.json") => StoredIn(DataFolder, file);

        /// <summary>Waits until the app's secure storage holds the text; fails after 20 s.</summary>
        public void WaitSecureStorage(string text)
        {
            var path = Path.Combine(DataFolder, ".local", "share", "securestorage.json");
            for (var deadline = DateTime.UtcNow.AddSeconds(20); !(File.Exists(path) && File.ReadAllText(path).Contains(text)); Thread.Sleep(100))
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException($"'{text}' not in the secure storage.\nErrors:\n{Errors}");
        }

        /// <summary>Sends "show" until the screen contains the text; fails after the given seconds.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!Screen.Contains(text))
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException($"'{text}' did not show within {seconds} s.\nScreen:\n{Screen}\nErrors:\n{Errors}");
                Send("show");
            }
            return Screen;
        }

        string ReadScreen(string command)
        {
            var screen = new StringBuilder();
            var deadline = DateTime.UtcNow + Timeout;
            while (true)
            {
                string line;
                try
                {
                    if (!_lines.TryTake(out line, Timeout))
                        line = null;
                }
                catch (InvalidOperationException)
                {
                    line = null;
                }
                if (line == null || DateTime.UtcNow > deadline)
                    throw new TimeoutException($"No screen after '{command}' (app {(_process.HasExited ? "exited" : "still running")}).\nOutput:\n{screen}\nErrors:\n{Errors}");
                if (line == "---")
                    return screen.ToString();
                screen.AppendLine(line);
            }
        }

        /// <summary>
        /// Answers the prompts over the home screen (the navigation tutorial may come before or after them) until the
        /// checklist home shows; returns the titles of the prompts answered.
        /// </summary>
        public List<string> AnswerPrompts()
        {
            var answered = new List<string>();
            for (var deadline = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < deadline;)
            {
                var screen = Screen;
                if (screen.StartsWith("Terms of service") && screen.Contains("[Accept]"))
                {
                    answered.Add("Terms of service");
                    Send("tap Accept");
                }
                else if (screen.StartsWith("Data privacy") && screen.Contains("[Save]"))
                {
                    answered.Add("Data privacy");
                    Send("tap Save");
                }
                else if (screen.StartsWith("Navigation") && screen.Contains("[Close]"))
                    Send("tap Close");
                else if (screen.Contains("tabs:") && screen.Contains("Search:"))
                    return answered;
                else
                    Send("show");
            }
            throw new TimeoutException("No home screen:\n" + Screen + "\n" + Errors);
        }

        /// <summary>What the app wrote to stderr so far.</summary>
        public string Errors { get { lock (_errors) return _errors.ToString(); } }

        static string HostDll()
        {
            var dll = Path.Combine(RepositoryRoot(), "stubs", "AndroidHost", "bin", Configuration, "net10.0", "AndroidHost.dll");
            return File.Exists(dll) ? dll : throw new FileNotFoundException("AndroidHost.dll not built: " + dll);
        }

        /// <summary>The build configuration the tests run in (the stand-ins are built in the same one).</summary>
        internal static string Configuration =>
            AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";

        internal static string RepositoryRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "AlteTia.slnx")))
                dir = dir.Parent;
            return dir?.FullName ?? throw new FileNotFoundException("Repository root (AlteTia.slnx) not found above " + AppContext.BaseDirectory);
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                    _process.Kill(true);
                _process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
            if (_ownDataFolder && Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }
}
