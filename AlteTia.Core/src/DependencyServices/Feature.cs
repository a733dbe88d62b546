/*
 * Optional capabilities that a platform reports through ICoreService.IsFeatureAvailable.
 */
namespace AlteTia.Core.DependencyServices {
    public enum Feature {
        ChangeAppIcon,
        DeviceSearchIndex,
    }
}
