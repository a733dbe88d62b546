/*
 * Delegate that reports download progress as a single double value.
 */
namespace AlteTia.Core.DependencyServices {
    public delegate void DownloadProgressChangedEventArgs(object sender, double progress);
}
