// Stand-in for Mono.Android's Android.App and Android.Content: activities run their lifecycle on the headless main loop
// (Android.Headless.MainLoop) as Android does; the package manager reads package, versionCode and versionName from
// Properties/AndroidManifest.xml beside the host (else com.ZalvaVex.AlteTia, 1) and knows no installer and no other app;
// assets and string resources are files beside the host (Assets/, Resources/values/strings.xml); the download manager
// reports each download as failed (the app then downloads directly); shortcuts are kept in a list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Headless;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool Exported { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { }
        public string Resource { get; set; }
    }

    public class Application : Context
    {
        static readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>
        /// The static Context is set only when an Application is constructed and stays null until
        /// then, whereas Mono.Android's Application.Context always gives the running app's context.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { Context = this; }

        public static Context Context { get; private set; }
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);
        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call) { foreach (var c in Callbacks.ToArray()) call(c); }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        bool _started;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public Window Window { get; } = new Window();
        bool IsFinishing { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));
        public virtual void OnBackPressed() => Finish();
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // The user grants every permission asked for.
        public void RequestPermissions(string[] permissions, int requestCode) =>
            MainLoop.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

        public void StartActivity(Intent intent) => MainLoop.Post(() => Launch(intent));

        // Android's order: old.onPause, new.onCreate/onStart/onResume, old.onStop (and onDestroy when finishing or NoHistory).
        internal static void Launch(Intent intent)
        {
            var previous = Stack.LastOrDefault();
            previous?.OnPause();
            // Only the intent's type is used: an intent made with a null type makes CreateInstance
            // throw here, where Android resolves the action and data to a matching app.
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Stack.Add(activity);
            activity.OnCreate(null);
            if (activity.IsFinishing)
            {
                activity.Destroy();
                previous?.OnResume();
                return;
            }
            activity.OnStart();
            activity.OnResume();
            activity._started = true;
            if (previous == null)
                return;
            previous.OnStop();
            if (previous.IsFinishing || previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                previous.Destroy();
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            if (!_started || !Stack.Contains(this))
                return;
            if (Stack.Last() != this)
            {
                Destroy();
                return;
            }
            OnPause();
            var below = Stack.Count > 1 ? Stack[Stack.Count - 2] : null;
            // Android calls onRestart on the activity below before its onStart; this stub has no
            // OnRestart.
            below?.OnStart();
            below?.OnResume();
            OnStop();
            Destroy();
        }

        void Destroy()
        {
            Stack.Remove(this);
            OnDestroy();
        }
    }

    public enum DownloadStatus { Successful = 8, Failed = 16 }
    public enum DownloadVisibility { Visible = 0 }

    public class DownloadManager : Java.Lang.Object
    {
        public const string ColumnBytesDownloadedSoFar = "bytes_so_far", ColumnReason = "reason", ColumnStatus = "status", ColumnTotalSizeBytes = "total_size";
        internal static readonly DownloadManager Instance = new DownloadManager();
        long _lastId;

        /// <summary>
        /// The request's settings are ignored and nothing is fetched; only a new id comes back.
        /// </summary>
        public long Enqueue(Request request) => ++_lastId;
        public ICursor InvokeQuery(Query query) => new FailedDownload();

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri) { }
            public Request SetDescription(string description) => this;
            public Request SetTitle(string title) => this;
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath) => this;
        }

        public class Query : Java.Lang.Object
        {
            public Query SetFilterById(params long[] ids) => this;
        }

        sealed class FailedDownload : Java.Lang.Object, ICursor
        {
            static readonly string[] Columns = { ColumnStatus, ColumnReason, ColumnTotalSizeBytes, ColumnBytesDownloadedSoFar };
            /// <summary>
            /// Every query, for any id, gets this one row, where Android gives an empty cursor for
            /// an unknown id and MoveToFirst returns false.
            /// </summary>
            public bool MoveToFirst() => true;
            public int GetColumnIndex(string columnName) => Array.IndexOf(Columns, columnName);
            public int GetInt(int columnIndex) => columnIndex == 0 ? (int)DownloadStatus.Failed : 0;
            public long GetLong(int columnIndex) => 0;
            /// <summary>
            /// The reason is text here, while Android stores an integer code in that column; GetInt
            /// gives 0 for it in this stub.
            /// </summary>
            public string GetString(int columnIndex) => columnIndex == 1 ? "The download manager is not available" : null;
            public void Close() { }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Content
{
    public enum TrimMemory { }

    public abstract class Context : Java.Lang.Object
    {
        public const string DownloadService = "download", InputMethodService = "input_method";

        public Resources Resources => Resources.Instance;
        public AssetManager Assets { get; } = new AssetManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager => PackageManager.Instance;
        public string PackageName => PackageManager.Manifest.Value.Package;
        public Context ApplicationContext => Android.App.Application.Context;
        /// <summary>
        /// Every permission counts as granted even before it is asked for, where Android reports a
        /// dangerous permission the user has not granted as denied.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        public Java.Lang.Object GetSystemService(string name) =>
            name == DownloadService ? Android.App.DownloadManager.Instance : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;

        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass) => serviceClass.Type == typeof(ShortcutManager) ? ShortcutManager.Instance : null;

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(Host.DataFolder, "Android", "files", type ?? string.Empty);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }

    public class ContentResolver : Java.Lang.Object { }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context pkg, string cls) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type)
        {
            Data = uri;
            Component = type;
        }

        public Android.Net.Uri Data { get; }
        internal Type Component { get; }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        static readonly Lazy<Dictionary<string, string>> Strings = new Lazy<Dictionary<string, string>>(() =>
            XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root.Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => Regex.Replace(e.Value, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value)));

        // The id's name comes from the app's Resource.String class, its text from Resources/values/strings.xml.
        public string GetText(int id)
        {
            var name = Host.AppAssembly?.GetTypes().FirstOrDefault(t => t.FullName.EndsWith(".Resource+String"))?
                .GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.GetValue(null) is int v && v == id)?.Name;
            if (name == null || !Strings.Value.TryGetValue(name, out var text))
                throw new Java.Lang.RuntimeException($"String resource ID #0x{id:x}");
            return text;
        }

        /// <summary>
        /// Every lookup gives 0, Android's value for a resource that is not found, even for names
        /// that exist.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => 0;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0 }
    public enum ScreenOrientation { Portrait = 1 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum ComponentEnabledState { Enabled = 1, Disabled = 2 }
    [Flags] public enum ComponentEnableOption { DontKillApp = 1 }

    public class ApplicationInfo : Java.Lang.Object { }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        internal static readonly Lazy<(string Package, int VersionCode, string VersionName)> Manifest = new Lazy<(string, int, string)>(() =>
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            var root = File.Exists(file) ? XDocument.Load(file).Root : null;
            return ((string)root?.Attribute("package") ?? "com.ZalvaVex.AlteTia",
                (int?)root?.Attribute(XName.Get("versionCode", "http://schemas.android.com/apk/res/android")) ?? 1,
                (string)root?.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android")) ?? "1.0");
        });

        public string GetInstallerPackageName(string packageName) => null;
        /// <summary>
        /// Does nothing, so a component's enabled state never changes, unlike Android.
        /// </summary>
        public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags) { }

        public ApplicationInfo GetApplicationInfo(string packageName, int flags) =>
            packageName == Manifest.Value.Package ? new ApplicationInfo() : throw new NameNotFoundException(packageName);

        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            packageName == Manifest.Value.Package ? new PackageInfo { VersionCode = Manifest.Value.VersionCode, VersionName = Manifest.Value.VersionName } : throw new NameNotFoundException(packageName);

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class ShortcutManager : Java.Lang.Object
    {
        internal static readonly ShortcutManager Instance = new ShortcutManager();
        List<ShortcutInfo> _dynamic = new List<ShortcutInfo>();

        public IList<ShortcutInfo> DynamicShortcuts => _dynamic.ToList();

        public bool SetDynamicShortcuts(IList<ShortcutInfo> shortcutInfoList)
        {
            _dynamic = shortcutInfoList.ToList();
            return true;
        }
    }

    public class ShortcutInfo : Java.Lang.Object
    {
        public string Id { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly ShortcutInfo _info;
            public Builder(Context context, string id) { _info = new ShortcutInfo { Id = id }; }
            public Builder SetIcon(Android.Graphics.Drawables.Icon icon) => this;
            public Builder SetShortLabel(string shortLabel) => this;
            public Builder SetLongLabel(string longLabel) => this;
            public Builder SetIntent(Intent intent) => this;
            /// <summary>
            /// The labels, icon and intent passed to the builder are dropped; only the id is kept
            /// on the built shortcut.
            /// </summary>
            public ShortcutInfo Build() => _info;
        }
    }
}
