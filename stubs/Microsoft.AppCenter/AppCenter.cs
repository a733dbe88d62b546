// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes): nothing is kept or sent; a tracked error is written to stderr.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Start ignores the secret and the service types here, whereas App Center starts each listed
    /// service.
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;

        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) => Console.Error.WriteLine(exception);
    }
}
