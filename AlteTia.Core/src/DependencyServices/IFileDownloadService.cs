/*
 * Starts an asynchronous download to a target location and reports progress and the final result
 * through its two events.
 */
using System.Threading.Tasks;

namespace AlteTia.Core.DependencyServices {
    public interface IFileDownloadService {
        bool IsRunning { get; }

        event DownloadProgressChangedEventArgs DownloadProgressChanged;
        event DownloadFinishedEventArgs DownloadFinished;

        Task<bool> StartDownloadAsync(string targetLocation, params string[] tags);
    }
}
