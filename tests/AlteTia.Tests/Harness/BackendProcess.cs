using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AlteTia.Tests.Harness
{
    /// <summary>
    /// The backend stand-in (stubs/Backend) on a free loopback port, with a copy of its shipped data in a folder of its own.
    /// </summary>
    public sealed class BackendProcess : IDisposable
    {
        readonly Process _process;

        public BackendProcess()
        {
            var built = Path.Combine(AppProcess.RepositoryRoot(), "stubs", "Backend", "bin", AppProcess.Configuration, "net10.0");
            DataFolder = Path.Combine(Path.GetTempPath(), "altetia-backend-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(built, "data"), DataFolder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/";
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var argument in new[] { Path.Combine(built, "Backend.dll"), "--urls", Url.TrimEnd('/'), "--data", DataFolder })
                info.ArgumentList.Add(argument);
            _process = Process.Start(info);
            var ready = new ManualResetEventSlim();
            _process.OutputDataReceived += (s, e) => { if (e.Data?.Contains("Now listening on") == true) ready.Set(); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The backend stand-in did not start on " + Url);
        }

        /// <summary>The server's address, e.g. http://127.0.0.1:5080/.</summary>
        public string Url { get; }

        /// <summary>The server's data folder (sponsors.json, cloudsync/, maps/, *.log, ...).</summary>
        public string DataFolder { get; }

        /// <summary>The environment that points the app at this server.</summary>
        public Dictionary<string, string> Environment => new Dictionary<string, string> { ["ALTETIA_SERVER"] = Url };

        /// <summary>Counts the referrals for the share link's id (its affiliates.json).</summary>
        public void Refer(string id, int count) => File.WriteAllText(Path.Combine(DataFolder, "affiliates.json"), $"{{\"{id}\": {count}}}");

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill(true);
            _process.WaitForExit(5000);
            _process.Dispose();
            Directory.Delete(DataFolder, true);
        }
    }
}
