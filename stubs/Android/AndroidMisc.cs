// Stand-in for the rest of Mono.Android the app calls: Android.OS, Net.Uri, Provider.Settings.Secure (the ANDROID_ID is a
// random id kept in the data folder), Views, Widget (a toast shows on the headless screen), Graphics, Webkit, Runtime, Manifest.
// Native views are never drawn: their members only hold values.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Headless;
using Android.Views;

#pragma warning disable CS0067

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is stored, unlike Android's Bundle, which keeps each value under its key.
        /// </summary>
        public void PutString(string key, string value) { }
    }

    public enum BuildVersionCodes { Kitkat = 19, M = 23, NMr1 = 25, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always API level 30, so every version check takes the path for that level, whereas
            /// Android reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string _uri;
        Uri(string uri) { _uri = uri; }
        public static Uri Parse(string uriString) => new Uri(uriString);

        public string LastPathSegment
        {
            get
            {
                var rest = _uri.Split('?', '#')[0];
                var scheme = rest.IndexOf("://", StringComparison.Ordinal);
                if (scheme >= 0)
                    rest = rest.IndexOf('/', scheme + 3) < 0 ? string.Empty : rest.Substring(rest.IndexOf('/', scheme + 3));
                // The segment is returned as written, with percent escapes kept, whereas Android's
                // getLastPathSegment decodes them.
                return rest.Split('/').LastOrDefault(s => s.Length > 0);
            }
        }

        public override string ToString() => _uri;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var file = Path.Combine(Host.DataFolder, "android_id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file);
            }
        }
    }
}

namespace Android.Views
{
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128 }
    [Flags] public enum GravityFlags { CenterHorizontal = 1, Start = 8388611, End = 8388613 }
    public enum LayerType { Software = 1, Hardware = 2 }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View(null);
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
        public void ClearFlags(WindowManagerFlags flags) { }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public event EventHandler Click;
        public string ContentDescription { get; set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        /// <summary>
        /// Always null, where Android returns the view with that id in the hierarchy.
        /// </summary>
        public View FindViewById(int id) => null;
        public void SetBackgroundColor(Color color) { }
        public void SetLayerType(LayerType layerType, Paint paint) { }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always false, where Android reports whether the input method is connected to a text
        /// editor.
        /// </summary>
        public bool IsAcceptingText => false;
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public string Hint { get; set; }
        /// <summary>
        /// These events are never raised when Text, Checked, Progress, Rating or the checked radio
        /// button change, whereas Android fires them.
        /// </summary>
        public event EventHandler AfterTextChanged;
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public GravityFlags Gravity { get; set; }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public bool IsChecked { get; set; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class SeekBar : View
    {
        public SeekBar(Context context) : base(context) { }
        public int Progress { get; set; }
        public event EventHandler ProgressChanged;
    }

    public class RatingBar : View
    {
        public RatingBar(Context context) : base(context) { }
        public float Rating { get; set; }
        public event EventHandler RatingBarChange;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public void SetImageDrawable(Drawable drawable) { }
        public void SetColorFilter(Color color) { }
        public void SetScaleType(ScaleType scaleType) { }

        public sealed class ScaleType
        {
            public static readonly ScaleType Center = new ScaleType();
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        /// <summary>
        /// Always null, even for a valid index, unlike Android.
        /// </summary>
        public View GetChildAt(int index) => null;
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        /// <summary>
        /// Nothing is checked and CheckedChange is not raised, unlike Android.
        /// </summary>
        public void Check(int id) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            public int CheckedId { get; set; }
        }
    }

    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context) { }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }

    public enum ToastLength { Short = 0 }

    public class Toast : Java.Lang.Object
    {
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public void Show() => Overlay.Toast(_text);
    }
}

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// Only alpha is kept; red, green and blue are dropped, whereas Android's Color holds all
        /// four.
        /// </summary>
        public Color(int r, int g, int b, int a) { A = (byte)a; }
        public byte A { get; }
        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public class ColorFilter : Java.Lang.Object { }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(Color mul, Color add) { }
    }

    public class Paint : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; }
        public Drawable Mutate() => this;
        public void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }

    public sealed class Icon : Java.Lang.Object
    {
        public static Icon CreateWithResource(Context context, int resId) => new Icon();
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool Raise()
        {
            var args = new RaiseThrowableEventArgs();
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
