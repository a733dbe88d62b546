/*
 * Turns a bound HTML string into the web view's Source each time the string changes.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// WebView that shows the HTML text of OfflineContent.
    /// </summary>
    public class OfflineWebView : WebView
    {
        /// <summary>
        /// Each change replaces Source with a new HtmlWebViewSource, and a null value still sets a
        /// source whose Html is null. Setting Source directly does not flow back into
        /// OfflineContent.
        /// </summary>
        public static readonly BindableProperty OfflineContentProperty = BindableProperty.Create(nameof(OfflineContent), typeof(string), typeof(OfflineWebView), null,
            propertyChanged: (b, o, n) => ((OfflineWebView)b).Source = new HtmlWebViewSource { Html = (string)n });

        public string OfflineContent
        {
            get => (string)GetValue(OfflineContentProperty);
            set => SetValue(OfflineContentProperty, value);
        }
    }
}
