/*
 * Enumerates the themes that Metadata's theme lists refer to.
 */
namespace AlteTia.Resources
{
    public enum Theme
    {
        Default,
        Dark,
        Light,
        Rathalos,
        Tigrex,
        Nargacuga
    }
}
