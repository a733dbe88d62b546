/*
 * Renders ImageCell rows with the image shown at its own size instead of scaled. This relies on
 * the base cell layout being a LinearLayout whose first child is the ImageView.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ImageCell), typeof(AlteTia.Droid.Renderer.CustomImageCellRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class CustomImageCellRenderer : ImageCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cellCore = (LinearLayout) base.GetCellCore(item, convertView, parent, context);
            var imageView = (ImageView) cellCore.GetChildAt(0);
            imageView.SetScaleType(ImageView.ScaleType.Center);
            return cellCore;
        }
    }
}
