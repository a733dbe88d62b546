// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes): nothing is sent; what a started, enabled service
// would send is kept in Tracked lists a test can read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static readonly List<Type> Started = new List<Type>();

        public static void Start(string appSecret, params Type[] services) => Started.AddRange(services.Except(Started));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static bool _enabled = true;
        public static readonly List<(string Name, IDictionary<string, string> Properties)> Tracked = new List<(string, IDictionary<string, string>)>();

        public static Task SetEnabledAsync(bool enabled) { _enabled = enabled; return Task.CompletedTask; }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (_enabled && AppCenter.Started.Contains(typeof(Analytics)))
                lock (Tracked) Tracked.Add((name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog { }

    public static class Crashes
    {
        static bool _enabled = true;
        public static readonly List<(Exception Exception, IDictionary<string, string> Properties)> Tracked = new List<(Exception, IDictionary<string, string>)>();

        public static Task SetEnabledAsync(bool enabled) { _enabled = enabled; return Task.CompletedTask; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Console.Error.WriteLine(exception);
            if (_enabled && AppCenter.Started.Contains(typeof(Crashes)))
                lock (Tracked) Tracked.Add((exception, properties));
        }
    }
}
