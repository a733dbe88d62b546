/*
 * Drives the app as a separate process through text commands to check the map that a link opens.
 * The tests cover searching, marking entries done, filtering, switching maps, and downloading the
 * map file from a backend process. Each test gets its own data folder. The constructor answers
 * that folder's start prompts so the app opens straight on the linked screen. Results are checked
 * on screen and then in the stored settings read back from the folder after the app has closed.
 * The download tests expect the app to write the map to the target path under Documents and
 * compare it byte for byte with the backend's sample file.
 */
using System;
using System.IO;
using System.Linq;
using AlteTia.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// The map and the map download, opened by a link, in a data folder whose start prompts are answered.
    /// </summary>
    public sealed class MapTests : IDisposable
    {
        /// <summary>
        /// Link to the overworld map; one test adds a further query parameter to it.
        /// </summary>
        private const string Link = "mvx://map/?map=overworld";
        /// <summary>
        /// Sample map file that the backend stub serves; tests either copy it in as an already
        /// downloaded map or compare the downloaded bytes against it.
        /// </summary>
        private static readonly string MapFile = Path.Combine(AppProcess.RepositoryRoot(), "stubs", "Backend", "data", "maps", "overworld.mbtiles");
        private readonly TempFolder _data = new TempFolder();
        private readonly string _target;

        public MapTests()
        {
            // Place inside the data folder where the app is expected to keep the downloaded map;
            // tests copy into it or check for it.
            _target = Path.Combine(_data.Path, "Documents", "overworld.mbtiles");
            _data.Answer();
        }

        public void Dispose() => _data.Dispose();

        /// <summary>
        /// Some stored settings are JSON strings; this parses the one under key, or gives an empty
        /// object when the key is absent.
        /// </summary>
        private JObject Stored(string key) => JObject.Parse((string)AppProcess.StoredIn(_data.Path)[key] ?? "{}");

        [Fact]
        public void MapFromALinkSearchesMarksDoneFiltersSwitchesMapAndKeepsPositions()
        {
            File.Copy(MapFile, _target);
            // Listing overworld as available makes the app treat the copied file as downloaded, so
            // the map opens without offering the download.
            _data.Answer(new JObject { ["MapSettings"] = "{\"AvailableMaps\":[\"overworld\"]}" });
            using (var app = new AppProcess(Link + "&data=2", _data.Path))
            {
                app.WaitFor("On the ledge above the east gate.");
                // Marks the entry opened by the link as done; the check after exit expects
                // heartpiece_02 to be true under mode First in Progress.
                app.Send("toggle Done");
                app.Send("tap Close");
                Assert.Contains("On the ledge above the east gate.", app.Send("type Search !done"));
                app.Send("tap Close");
                Assert.Contains("Old statue", app.Send("type Search heart"));
                app.Send("tap Map filter");
                app.Send("pick Region Bamboo Island");
                app.Send("tap Save and close");
                // With the region filter on another region, the search finds nothing and a message
                // is shown, which OK dismisses.
                Assert.Contains("No entry matches \"gate\"", app.Send("type Search gate"));
                app.Send("tap OK");
                app.Send("tap Map filter");
                app.Send("pick Region All regions");
                // Switching heart pieces off here is what the stored Filter check after exit
                // verifies.
                app.Send("toggle Heart pieces");
                app.Send("tap Save and close");
                Assert.Contains("No entry matches \"heart\"", app.Send("type Search heart"));
                app.Send("tap OK");
                Assert.StartsWith("First Dungeon", app.Send("type Search dungeon"));
                // The search reply is not asserted; the reply to the following tap shows the
                // checklist that was reached.
                app.Send("type Search crystals");
                Assert.StartsWith("Gratitude Crystals", app.Send("tap Checklist"));
            }
            // Read only after the app has exited, so the values are the ones it wrote while
            // closing.
            Assert.True((bool)Stored("Progress")["First"]["heartpiece_02"]);
            var map = Stored("MapSettings");
            Assert.False((bool)map["Filter"]["heartpiece"]);
            // Positions are kept per map: after switching maps through the search, both overworld
            // and dungeon_1 have stored positions.
            Assert.Equal(3000000d, (double)map["Positions"]["overworld"]["Latitude"]);
            Assert.Equal(2000000d, (double)map["Positions"]["dungeon_1"]["Longitude"]);
        }

        [Fact]
        public void DownloadFetchesTheMapFileAndOpensTheMapAtItsStart()
        {
            // The backend's Environment points the app at the stub that serves the map file.
            using (var backend = new BackendProcess())
            using (var app = new AppProcess(Link, _data.Path, backend.Environment))
            {
                // Without an available map, the app shows a download screen that lists base maps.
                Assert.Contains("• Base maps", app.WaitFor("[Download]"));
                app.Send("tap Download");
                app.WaitFor("Overworld");
                // The map title appears only after the download has finished, so the file is
                // complete at this point.
                Assert.Equal(File.ReadAllBytes(MapFile), File.ReadAllBytes(_target));
                app.Send("back");
            }
            var map = Stored("MapSettings");
            Assert.Equal("overworld", (string)map["AvailableMaps"].Single());
            // On the first open, the stored position takes the resolution the map starts at.
            Assert.Equal(39135.76, (double)map["Positions"]["overworld"]["Resolution"]);
        }

        [Fact]
        public void DownloadKeepsAFileWhoseHashMatches()
        {
            File.Copy(MapFile, _target);
            // A fixed write time that is set below; any rewrite of the file would change it.
            var written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(_target, written);
            using (var backend = new BackendProcess())
            using (var app = new AppProcess(Link, _data.Path, backend.Environment))
            {
                app.WaitFor("[Download]");
                app.Send("tap Download");
                app.WaitFor("Overworld");
            }
            // An unchanged write time shows that the file whose hash matched was not downloaded
            // again.
            Assert.Equal(written, File.GetLastWriteTimeUtc(_target));
        }

        [Fact]
        public void DownloadErrorFromTheServerIsShownAndNothingIsKept()
        {
            using (var backend = new BackendProcess())
            {
                // Deleting the file from the backend's data folder makes the backend answer the
                // download with an error.
                File.Delete(Path.Combine(backend.DataFolder, "maps", "overworld.mbtiles"));
                using (var app = new AppProcess(Link, _data.Path, backend.Environment))
                {
                    app.WaitFor("[Download]");
                    app.Send("tap Download");
                    Assert.Contains("[dialog] Error", app.WaitFor("[dialog]"));
                    // After the error the download screen is still offered.
                    Assert.Contains("[Download]", app.Screen);
                }
            }
            Assert.False(File.Exists(_target));
            // AvailableMaps may be missing entirely; falling back to an empty array lets both
            // cases pass.
            Assert.Empty(Stored("MapSettings")["AvailableMaps"] ?? new JArray());
        }
    }
}
