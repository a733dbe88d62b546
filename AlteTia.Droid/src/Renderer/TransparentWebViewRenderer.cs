/*
 * WebView renderer that makes every WebView's background transparent so the page content shows
 * over the Forms page behind it.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(AlteTia.Droid.Renderer.TransparentWebViewRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class TransparentWebViewRenderer : WebViewRenderer
    {
        public TransparentWebViewRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Transparent background of WebView
            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            // Uses a hardware layer on KitKat and later and a software layer before that, with no
            // custom paint.
            Control.SetLayerType(Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat ? LayerType.Hardware : LayerType.Software, null);
        }
    }
}
