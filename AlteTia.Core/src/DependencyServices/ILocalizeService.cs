/*
 * Sets and reads the culture used for localization.
 */
using System.Globalization;

namespace AlteTia.Core.DependencyServices {
    public interface ILocalizeService {
        void SetLocale(CultureInfo cultureInfo);
        CultureInfo GetCurrentCultureInfo();
    }
}
