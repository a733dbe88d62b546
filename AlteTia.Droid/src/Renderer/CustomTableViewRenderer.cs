/*
 * TableView renderer that draws the list dividers in the CustomTableView's SeparatorColor, 1 pixel
 * high. It applies them when the element attaches and again whenever that color property changes.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.ComponentModel;
using AlteTia.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomTableView), typeof(AlteTia.Droid.Renderer.CustomTableViewRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class CustomTableViewRenderer : TableViewRenderer
    {
        public CustomTableViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);

            // Without a native list there is no divider to style.
            if (Control == null)
                return;

            // The cast assumes the element is a CustomTableView, which is the type this renderer
            // is registered for.
            var tableView = (CustomTableView)Element;

            Control.Divider = new ColorDrawable(tableView.SeparatorColor.ToAndroid());
            Control.DividerHeight = 1;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only a SeparatorColor change rebuilds the divider. Other property changes are left
            // to the base renderer.
            if (e.PropertyName == CustomTableView.SeparatorColorProperty.PropertyName)
            {
                var tableView = (CustomTableView)Element;
                // Replacing the divider drawable can reset the divider height, so it is set to 1
                // again afterwards.
                Control.Divider = new ColorDrawable(tableView.SeparatorColor.ToAndroid());
                Control.DividerHeight = 1;
            }
        }
    }
}
