using System.Linq;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Themes;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// Swaps the theme dictionary in the application resources; themes without a dictionary of
    /// their own use the default one.
    /// </summary>
    public class ThemeService : IThemeService
    {
        public void ApplyTheme(Theme theme, bool onlyResx = false)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (var old in dictionaries.Where(d => d is DefaultThemeResources || d is DarkThemeResources || d is LightThemeResources).ToList())
                dictionaries.Remove(old);

            switch (theme)
            {
                case Theme.Dark:
                    dictionaries.Add(new DarkThemeResources());
                    break;
                case Theme.Light:
                    dictionaries.Add(new LightThemeResources());
                    break;
                default:
                    dictionaries.Add(new DefaultThemeResources());
                    break;
            }
        }

        public Theme GetCurrentOSTheme()
        {
            switch (Application.Current.RequestedTheme)
            {
                case OSAppTheme.Dark:
                    return Theme.Dark;
                case OSAppTheme.Light:
                    return Theme.Light;
                default:
                    return Theme.Default;
            }
        }
    }
}
