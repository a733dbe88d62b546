/*
 * Callback raised with the key of the cloud data that changed.
 */
namespace AlteTia.Core.DependencyServices {
    public delegate void CloudDataChanged(object sender, string key);
}
