/*
 * Delegate reporting whether a download succeeded, plus zero or more response strings.
 */
namespace AlteTia.Core.DependencyServices {
    public delegate void DownloadFinishedEventArgs(object sender, bool success, params string[] response);
}
