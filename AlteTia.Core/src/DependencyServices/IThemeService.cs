/*
 * Applies an app theme and reports the operating system's current theme.
 */
using AlteTia.Resources;

namespace AlteTia.Core.DependencyServices {
    public interface IThemeService {
        void ApplyTheme(Theme theme, bool onlyResx = false);

        Theme GetCurrentOSTheme();
    }
}
