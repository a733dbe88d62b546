// Stand-in for Xamarin.Forms' Android platform: Forms.Init (namespace Xamarin.Forms, as on Android) starts the headless platform (Android.Headless.FormsPlatform);
// FormsAppCompatActivity sends Application start/sleep/resume from the activity lifecycle and the back button to the shown
// page. Renderers, effects and drawables have no native side: they are never created headless, they only compile.
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Headless;
using Android.OS;
using Android.Widget;
using AActivity = Android.App.Activity;
using AColor = Android.Graphics.Color;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        /// <summary>
        /// Both arguments are ignored here; Xamarin.Forms keeps the activity as the platform
        /// context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            FormsPlatform.Init();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AActivity
    {
        Application _application;
        bool _started, _startSent, _stopped;

        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.Current = application;
            if (_started && !_startSent)
            {
                _startSent = true;
                application.SendStart();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            _started = true;
            if (_application != null && !_startSent)
            {
                _startSent = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_stopped)
                _application?.SendResume();
            _stopped = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            var main = Application.Current?.MainPage;
            if ((main?.Navigation.ModalStack.LastOrDefault() ?? main)?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }

    /// <summary>
    /// Nothing sets OldElement or NewElement, so both are null here, unlike Xamarin.Forms, whose
    /// constructor takes the old and new element.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>
    /// Element is never set here and neither virtual method is called, whereas Xamarin.Forms sets
    /// Element and calls them when an element is attached or its properties change.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : AViewGroup where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        protected bool AutoPackage { get; set; } = true;
        protected void SetNativeControl(TNativeView control) => Control = control;
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context) { }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context) { }
    }

    public class TableViewRenderer : ViewRenderer<TableView, AListView>
    {
        public TableViewRenderer(Context context) : base(context) { }
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context) { }
    }

    public class ImageButtonRenderer : ImageView
    {
        public ImageButtonRenderer(Context context) : base(context) { }
        public ImageButton Element { get; private set; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<ImageButton> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ImageCellRenderer
    {
        /// <summary>
        /// Throws here, where Xamarin.Forms builds a native view for the image cell.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context) =>
            throw new NotSupportedException("Cells have no native views headless.");
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView> { }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) => new AColor((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
    }

    public static class ResourceManager
    {
        // There are no drawables headless.
        public static Drawable GetDrawable(this Context context, string name) => null;
    }
}
