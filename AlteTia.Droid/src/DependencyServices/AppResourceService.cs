using AlteTia.Core.Resources;
using AlteTia.Core.Services;

namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// Looks texts up in the app's AppResources for the current UI culture.
    /// </summary>
    public class AppResourceService : IAppResourceService
    {
        public string GetString(string key) => AppResources.ResourceManager.GetString(key);
    }
}
