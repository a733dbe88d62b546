/*
 * Downloads map tile databases (.mbtiles) chosen by tag into a target folder, and reports progress
 * and completion through two events. StartDownloadAsync checks storage permission and fetches a
 * SHA-1 list from a randomly picked server. It then skips each map whose existing file already
 * matches its hash. Every other map is queued with Android's DownloadManager into an app-specific
 * interim .bin file and polled until it ends, then moved into place and checked as SQLite by
 * CopyDownloadedDatabaseToLocalFile. When DownloadManager fails or throws, AlternateDownload
 * fetches that one map directly with WebClient. Per-file progress sits in _progressData, which is
 * reset on each call and averaged into the reported percentage.
 */
using System;
using System.IO;
using System.Linq;
using AndroidApp = Android.App;
using AndroidContent = Android.Content;
using Uri = Android.Net.Uri;
using System.Threading.Tasks;
using System.Collections.Generic;
using AndroidStorage = Android.OS.Environment;
using Microsoft.AppCenter.Crashes;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Repositories;
using AlteTia.Core.Model.Data;
using AlteTia.Resources;
using MvvmCross;
using SQLite;
using Android.OS;
using Plugin.CurrentActivity;
using Microsoft.AppCenter.Analytics;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace AlteTia.Droid.DependencyServices
{

    public class FileDownloadService : IFileDownloadService
    {
        /// <summary>
        /// The same folder name is passed to both GetExternalFilesDir and
        /// SetDestinationInExternalFilesDir, so the interim path built in the loop matches where
        /// DownloadManager writes the file.
        /// </summary>
        internal static readonly string Directory = AndroidStorage.DirectoryDownloads;
        /// <summary>
        /// Resolved from the current activity's resources when the type is first initialized, so an
        /// activity has to be available by then.
        /// </summary>
        internal static readonly string DownloadTitle = CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.download_progress_title);

        /// <summary>
        /// Maps each map's File name to a percentage from 0 to 100. Skipped and finished maps are
        /// set to 100, so the average reaches 100 only when every map is done.
        /// </summary>
        private readonly Dictionary<string, float> _progressData;
        /// <summary>
        /// Reset when each map's polling starts and whenever progress is reported. It is the
        /// reference point for the 30-second queue timeout.
        /// </summary>
        private DateTime _lastProgressReported;

        public bool IsRunning { get; private set; }

        public event DownloadProgressChangedEventArgs DownloadProgressChanged;
        public event DownloadFinishedEventArgs DownloadFinished;

        public FileDownloadService()
        {
            _progressData = new Dictionary<string, float>();
        }

        /// <summary>
        /// Returns false right away without raising DownloadFinished when permission is missing.
        /// Otherwise it raises DownloadFinished exactly once, with false and a message on the first
        /// map that cannot be obtained, or with true and all selected file names at the end.
        /// </summary>
        public async Task<bool> StartDownloadAsync(string targetLocation, params string[] tags)
        {
            if (!HaveStoragePermission())
                return false;

            _progressData.Clear();

            var downloadServers = Metadata.DownloadUrls;

            var allMaps = await MvvmCross.Mvx.IoCProvider.Resolve<IMapDatabaseRepository>().GetAllAsync();
            var r = new Random();
            // Maps whose Tag is not among the tags are ignored; an empty tags array yields no
            // maps, and the call then reports success with an empty file list.
            var maps = allMaps.Where(map => tags.Contains(map.Tag)).ToArray();
            foreach (var map in maps)
            {
                if (!_progressData.ContainsKey(map.File))
                    _progressData.Add(map.File, 0);
            }

            try
            {
                var checksums = new Dictionary<string, string>();
                using (var client = new System.Net.WebClient())
                {
                    try
                    {
                        // Each entry in DownloadUrls is a format string whose {0} takes the file
                        // name; a server is picked at random for the checksum list and again for
                        // each map.
                        var checksum = await client.DownloadStringTaskAsync(string.Format(downloadServers[r.Next(downloadServers.Length)], "hash.sha1"));
                        var httpResponseLines = checksum.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        var regex = new Regex(@"(?<filename>[A-Za-z0-9\-\.]+):\s?(?<hash>[A-Fa-f0-9]+)");

                        // Only the first hash for a given file name is kept. Lines that don't
                        // match "name: hexhash" are skipped, and hashes are lowercased to compare
                        // with the computed hex string.
                        foreach (var responseLine in httpResponseLines)
                        {
                            var m = regex.Match(responseLine);
                            if (m.Success && !checksums.ContainsKey(m.Groups["filename"].Value))
                                checksums.Add(m.Groups["filename"].Value, m.Groups["hash"].Value.ToLowerInvariant());
                        }
                    }
                    catch (System.Net.WebException ex)
                    {
                        // A failed checksum fetch is logged and downloading goes on with an empty
                        // dictionary, so every existing file is then treated as out of date and
                        // downloaded again.
                        Crashes.TrackError(ex);
                    }
                }

                // Set only after the checksum request, so IsRunning stays false while that request
                // is in flight.
                IsRunning = true;
                var context = CrossCurrentActivity.Current.AppContext;

                foreach (var map in maps)
                {
                    var nextServer = string.Format(downloadServers[r.Next(downloadServers.Length)], $"{map.File}.mbtiles");

                    var interimTarget = Path.Combine(context.GetExternalFilesDir(Directory).Path, $"{map.File}.bin");
                    var actualTarget = Path.Combine(targetLocation, $"{map.File}.mbtiles");

                    if (File.Exists(actualTarget))
                    {
                        using (var hashAlg = SHA1.Create())
                        using (var dbStream = File.OpenRead(actualTarget))
                        {
                            // BitConverter gives "AB-CD-..." form; removing dashes and lowercasing
                            // makes it comparable with the parsed list.
                            var hash = BitConverter.ToString(hashAlg.ComputeHash(dbStream)).Replace("-", string.Empty).ToLowerInvariant();
                            var fileName = $"{map.File}.mbtiles";
                            if (checksums.ContainsKey(fileName) && checksums[fileName] == hash)
                            {
                                _progressData[map.File] = 100f;
                                continue;
                            }
                        }
                    }

                    // A leftover interim file is removed first, so the download is written to the
                    // expected name.
                    if (File.Exists(interimTarget))
                        File.Delete(interimTarget);

                    var request = new AndroidApp.DownloadManager.Request(Uri.Parse(nextServer));
                    request.SetDescription(CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.download_progress_description));
                    request.SetTitle(DownloadTitle);
                    request.SetNotificationVisibility(AndroidApp.DownloadVisibility.Visible);
                    request.SetDestinationInExternalFilesDir(context, Directory, $"{map.File}.bin");

                    var downloadManager = (AndroidApp.DownloadManager)context.GetSystemService(AndroidContent.Context.DownloadService);

                    var downloadId = downloadManager.Enqueue(request);
                    var query = new AndroidApp.DownloadManager.Query();
                    query.SetFilterById(downloadId);

                    var toRetry = true;

                    _lastProgressReported = DateTime.Now;

                    // Polls the download by id, pausing 250–750 ms after each pass in the finally
                    // block. The loop ends only on success, on a successful fallback, or by
                    // returning false.
                    while (toRetry)
                    {
                        Android.Database.ICursor cursor = null;
                        try
                        {
                            try
                            {
                                cursor = downloadManager.InvokeQuery(query);
                                cursor.MoveToFirst();

                                var size = cursor.GetLong(cursor.GetColumnIndex(AndroidApp.DownloadManager.ColumnTotalSizeBytes));

                                // A total size of zero or less means the download has not started
                                // yet. The 30-second timeout is checked only in that state; once a
                                // size is known, polling continues without a time limit.
                                if (size <= 0)
                                {
                                    if ((DateTime.Now - _lastProgressReported).TotalSeconds > 30)
                                    {
                                        DownloadFinished?.Invoke(this, false, $"Timeout: Cannot reserve a slot in queue for download. Please try again.");
                                        return false;
                                    }
                                }

                                if (DownloadProgressChanged != null && size > 0)
                                {
                                    var downloaded = cursor.GetLong(cursor.GetColumnIndex(AndroidApp.DownloadManager.ColumnBytesDownloadedSoFar));

                                    // Example: 200 total bytes with 50 received gives (100/200)*50
                                    // = 25. With three maps at 100, 25 and 0, the reported value
                                    // is 125/3 ≈ 41.7.
                                    _progressData[map.File] = (100f / size) * downloaded;

                                    DownloadProgressChanged.Invoke(this, _progressData.Sum(d => d.Value) / _progressData.Count);
                                    _lastProgressReported = DateTime.Now;
                                }

                                var status = (AndroidApp.DownloadStatus)cursor.GetInt(cursor.GetColumnIndex(AndroidApp.DownloadManager.ColumnStatus));

                                if (status == AndroidApp.DownloadStatus.Successful)
                                {
                                    try
                                    {
                                        // Returns null on success or an error message after its
                                        // retries run out. Any message ends the whole run, and the
                                        // remaining maps are not attempted.
                                        var errorMessage = CopyDownloadedDatabaseToLocalFile(interimTarget, actualTarget, 3);

                                        if (!String.IsNullOrEmpty(errorMessage))
                                        {
                                            DownloadFinished?.Invoke(this, false, errorMessage);
                                            return false;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        DownloadFinished?.Invoke(this, false, e.Message);
                                        return false;
                                    }

                                    _progressData[map.File] = 100f;
                                    toRetry = false;
                                }
                                else if (status == AndroidApp.DownloadStatus.Failed)
                                {
                                    // Falls back to a direct WebClient download of just this map;
                                    // a non-empty result means the file was written to the target.
                                    if ((await AlternateDownload(targetLocation, new List<Map> { map }).ConfigureAwait(false)).Any())
                                        toRetry = false;
                                    else
                                    {
                                        DownloadFinished?.Invoke(this, false, cursor.GetString(cursor.GetColumnIndex(AndroidApp.DownloadManager.ColumnReason)));
                                        return false;
                                    }
                                }
                            }
                            catch (Java.Lang.RuntimeException ex)
                            {
                                if ((await AlternateDownload(targetLocation, new List<Map> { map }).ConfigureAwait(false)).Any())
                                    toRetry = false;
                                else
                                {
                                    DownloadFinished?.Invoke(this, false, ex.Message);
                                    return false;
                                }
                            }
                            catch (Exception ex)
                            {
                                if ((await AlternateDownload(targetLocation, new List<Map> { map }).ConfigureAwait(false)).Any())
                                    toRetry = false;
                                else
                                {
                                    DownloadFinished?.Invoke(this, false, ex.Message);
                                    return false;
                                }
                            }
                        }
                        finally
                        {
                            // Because the delay sits in finally, it also runs before each early
                            // return false.
                            cursor?.Close();
                            await Task.Delay(r.Next(250, 750));
                        }
                    }
                }

                // Includes the maps skipped for a matching hash, so callers get every selected
                // file name.
                DownloadFinished?.Invoke(this, true, maps.Select(m => m.File).ToArray());
            }
            finally
            {
                IsRunning = false;
            }

            return true;
        }

        /// <summary>
        /// Downloads each map in turn into targetLocation and returns the File names written. A map
        /// that fails is logged and skipped, so the result may be shorter than maps or empty.
        /// </summary>
        private async Task<IList<string>> AlternateDownload(string targetLocation, IList<Map> maps)
        {
            Analytics.TrackEvent("DOWNLOAD MAPS FROM ALT SORUCE", maps.Select(m => m.Tag).ToDictionary(t => "Tag", t => t));

            using (var client = new System.Net.WebClient())
            {
                var downloadServers = Metadata.DownloadUrls;
                var r = new Random();
                // Each map owns an equal share of 100%. Progress is that share times the current
                // file's fraction, plus the shares of maps already completed.
                var stepPercentage = 100f / maps.Count;
                var completedMaps = new List<Map>();
                Map currentMap = null;

                var lastProgressReport = DateTime.Now;
                client.DownloadProgressChanged += (sender, progress) =>
                {
                    // Progress reports are throttled to at most one per second.
                    if ((DateTime.Now - lastProgressReport).TotalSeconds < 1)
                        return;

                    // Example with two maps: stepPercentage is 50. With one map done and 40 of 200
                    // bytes of the second received, p = (50/200)*40 + 50*1 = 60.
                    var p = (stepPercentage / progress.TotalBytesToReceive) * progress.BytesReceived + stepPercentage * completedMaps.Count;
                    DownloadProgressChanged?.Invoke(this, p);
                    lastProgressReport = DateTime.Now;
                };
                // The file write and completedMaps happen in this handler rather than after the
                // awaited call. currentMap is cleared afterwards, so a stray completion without a
                // current map does nothing.
                client.DownloadDataCompleted += (sender, e) =>
                {
                    if (currentMap != null)
                    {
                        if (e.Error == null)
                        {
                            var fileName = Path.Combine(targetLocation, currentMap.File + ".mbtiles");

                            // An existing file is replaced in full by the new bytes.
                            if (File.Exists(fileName))
                                File.Delete(fileName);

                            File.WriteAllBytes(fileName, e.Result);
                            completedMaps.Add(currentMap);
                        }

                        currentMap = null;
                    }
                };

                foreach (var mapToFetch in maps)
                {
                    try
                    {
                        currentMap = mapToFetch;
                        var nextServer = string.Format(downloadServers[r.Next(downloadServers.Length)], $"{mapToFetch.File}.mbtiles");

                        // A failed request throws and lands in the catch below. The 500 ms pause
                        // after a success is skipped in that case, and the loop moves to the next
                        // map.
                        await client.DownloadDataTaskAsync(new System.Uri(nextServer)).ConfigureAwait(false);
                        await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(500));
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }

                await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(500));
                // completedMaps is filled only by the completion handler, so this list holds only
                // maps whose data was actually written.
                return completedMaps.Select(m => m.File).ToList();
            }
        }

        /// <summary>
        /// Moves the finished download onto target and checks that it opens as SQLite with a
        /// metadata table, as the MBTiles format requires. Returns null if it does, or the last
        /// error message otherwise.
        /// </summary>
        private static string CopyDownloadedDatabaseToLocalFile(string source, string target, int tries = 3)
        {
            string errorMessage;

            do
            {
                try
                {
                    // The pause shrinks as tries counts down: 145 ms at 3, then 95, 45 and 5 ms at
                    // 0.
                    System.Threading.Thread.Sleep(Math.Abs(5 - tries * 50));

                    errorMessage = null;

                    if (File.Exists(target))
                        File.Delete(target);

                    File.Move(source, target);

                    System.Threading.Thread.Sleep(Math.Abs(5 - tries * 50));

                    using (var db = new SQLiteConnection(target, true))
                    {
                        // GetTableInfo lists a table's columns, so an empty result means there is
                        // no metadata table. The file is then deleted and reported as corrupted.
                        if (db.GetTableInfo("metadata").Count < 1)
                        {
                            db.Close();
                            errorMessage = CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.file_corrupted);
                            File.Delete(target);
                            // Inside do-while, continue jumps to the condition. With tries = 3,
                            // the body runs for 3, 2, 1 and 0, at most four attempts.
                            continue;
                        }
                    }

                    File.Delete(source);
                }
                catch (SQLiteException e)
                {
                    errorMessage = e.Message;
                    File.Delete(target);
                    continue;
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    File.Delete(target);
                    continue;
                }

                // Reached only when the move and the check both succeed, leaving errorMessage
                // null.
                break;
            }
            while (tries-- > 0);
            return errorMessage;
        }

        /// <summary>
        /// On Android 6.0 (API 23) and later the write permission must be granted at runtime.
        /// Before that, a manifest declaration is enough, so true is returned.
        /// </summary>
        private bool HaveStoragePermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (AndroidContent.PM.Permission.Granted == AndroidApp.Application.Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage))
                    return true;

                // The request is asynchronous and its result is not awaited, so this call still
                // returns false. The user has to start the download again after granting
                // permission.
                CrossCurrentActivity.Current.Activity.RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage }, 1);
                return false;
            }

            return true;
        }
    }
}
