// Stand-in for Xamarin.Forms' Android platform services, set up by Forms.Init: the main loop (RuntimePlatform "Android"),
// a phone (1080x2340 px, density 2.75, as Xamarin.Essentials' DeviceDisplay), a ticker that runs animations to their end,
// isolated storage in the data folder and empty system resources.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Headless
{
    static class FormsPlatform
    {
        internal static void Init()
        {
            Device.PlatformServices = new Services();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new Phone();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        sealed class Services : IPlatformServices
        {
            static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => !MainLoop.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light here, while Xamarin.Forms on Android follows the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);
            public Ticker CreateTicker() => new LoopTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    default: return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// The cancellation token is not passed on here, unlike Xamarin.Forms, which hands it
            /// to its HTTP request.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
            /// <summary>
            /// Records the URI as a note instead of starting an activity to view it, as
            /// Xamarin.Forms on Android does.
            /// </summary>
            public void OpenUriAction(Uri uri) => Overlay.Opened(uri.ToString());
            /// <summary>
            /// Always zero here, where Xamarin.Forms measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public void QuitApplication()
            {
                foreach (var activity in Enumerable.Reverse(Android.App.Activity.Stack.ToArray()))
                    activity.Finish();
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainLoop.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }
        }

        // Signals every 16 ms while animations run; one signal is queued at a time.
        sealed class LoopTicker : Ticker
        {
            Timer _timer;
            int _queued;

            protected override void EnableTimer() => _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _queued, 1) == 0)
                    MainLoop.Post(() => { _queued = 0; SendSignals(); });
            }, null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }

        // The app's isolated storage: a folder in its data folder.
        sealed class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".isolated-storage", path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        sealed class Phone : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes here, while Xamarin.Forms reads the device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);
            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
            public override double ScalingFactor => 2.75;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Empty here, whereas Xamarin.Forms on Android fills it with the Device.Styles
            /// entries.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
