// Stand-in for Xamarin.Essentials on the headless device: Preferences in a file in the app's data folder, the main thread
// of Android.Headless.MainLoop, this machine's network state, a phone's display and device values, and Browser, Launcher,
// Email, Share and Clipboard shown on the screen as what they opened. (No Map type: the project has its own.)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Android.Headless;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string File = "preferences.json";

        public static string Get(string key, string defaultValue) => JsonFileStore.Get(File, key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static float Get(string key, float defaultValue) => Get(key, defaultValue, s => float.Parse(s, CultureInfo.InvariantCulture));

        public static void Set(string key, string value) => JsonFileStore.Set(File, key, value);
        public static void Set(string key, bool value) => Set(key, value.ToString());
        public static void Set(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        static T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            var value = JsonFileStore.Get(File, key);
            return value == null ? defaultValue : parse(value);
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (MainLoop.IsMainThread)
                action();
            else
                MainLoop.Post(action);
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            var done = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(async () =>
            {
                try { done.SetResult(await funcTask()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }
    }

    public enum NetworkAccess { None, Internet }

    public enum ConnectionProfile { Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs { }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => ConnectionProfiles.Any() ? NetworkAccess.Internet : NetworkAccess.None;

        /// <summary>One per non-loopback interface that is up: wireless ones are WiFi, the others Ethernet.</summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi : ConnectionProfile.Ethernet)
                .ToList();

        /// <summary>The machine's network is read when asked, not watched: this never fires.</summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Always one fixed phone display of 1080 by 2340 at density 2.75, whereas
        /// Xamarin.Essentials reports the device's real screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public enum DeviceType { Physical }

    public enum DeviceIdiom { Phone }

    public enum DevicePlatform { Android }

    /// <summary>
    /// Fixed values of one phone, whereas Xamarin.Essentials reads them from the running device.
    /// </summary>
    public static class DeviceInfo
    {
        public static DeviceType DeviceType => DeviceType.Physical;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Manufacturer => "Google";
        public static string Model => "Pixel 5";
        public static string Name => "Pixel 5";
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => "11";
    }

    public static class AppInfo
    {
        public static string Name => "AlteTia";
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public enum BrowserTitleMode { Show }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        /// <summary>
        /// The options are ignored and no browser opens; the address only goes to Overlay.Opened.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            Overlay.Opened(uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// True only for http:, https: and mailto: addresses, in any case, whereas
        /// Xamarin.Essentials asks the system whether some app can open the address.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) =>
            Task.FromResult(new[] { "http:", "https:", "mailto:" }.Any(s => uri.StartsWith(s, StringComparison.OrdinalIgnoreCase)));

        public static Task OpenAsync(string uri)
        {
            Overlay.Opened(uri);
            return Task.CompletedTask;
        }

        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            if (!await CanOpenAsync(uri.ToString()))
                return false;
            await OpenAsync(uri.ToString());
            return true;
        }
    }

    public class EmailMessage
    {
        public EmailMessage(string subject, string body, params string[] to) { Subject = subject; Body = body; To = to.ToList(); }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Overlay.Opened($"mailto:{string.Join(",", message.To)}?subject={message.Subject}" + (string.IsNullOrEmpty(message.Body) ? "" : "&body=" + message.Body));
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Title and Subject are ignored; only Text and Uri go to Overlay.Opened.
        /// </summary>
        public static Task RequestAsync(ShareTextRequest request)
        {
            Overlay.Opened($"share: {request.Text} {request.Uri}".TrimEnd());
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// The system clipboard is not set; the text only goes to Overlay.Opened.
        /// </summary>
        public static Task SetTextAsync(string text)
        {
            Overlay.Opened("clipboard: " + text);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        /// <summary>
        /// Both methods do nothing here, unlike Xamarin.Essentials, where Init ties the library to
        /// the activity and permission results are handed on to pending permission requests.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
