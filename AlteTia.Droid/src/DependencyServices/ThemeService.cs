using System.Linq;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Themes;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// Replaces the theme dictionary merged into the application resources; themes without a
    /// dictionary of their own use the default one.
    /// </summary>
    public class ThemeService : IThemeService
    {
        public void ApplyTheme(Theme theme, bool onlyResx = false)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (var old in dictionaries.ToList())
                dictionaries.Remove(old);
            dictionaries.Add(theme == Theme.Dark ? new DarkThemeResources()
                : theme == Theme.Light ? new LightThemeResources() : (ResourceDictionary)new DefaultThemeResources());
        }

        public Theme GetCurrentOSTheme() => Application.Current.RequestedTheme == OSAppTheme.Dark ? Theme.Dark
            : Application.Current.RequestedTheme == OSAppTheme.Light ? Theme.Light : Theme.Default;
    }
}
