/*
 * ImageButton renderer that tints the button image with TintedImageButton.Foreground. The tint is
 * reapplied when an element is attached and whenever Source or Foreground changes.
 */
using Android.Content;
using Android.Graphics;
using AlteTia.Core.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TintedImageButton), typeof(AlteTia.Droid.Renderer.TintedImageButtonRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class TintedImageButtonRenderer : ImageButtonRenderer
    {
        /// <summary>
        /// Set on the first Dispose so that later updates and repeated Dispose calls do nothing.
        /// </summary>
        private bool _isDisposed;

        public TintedImageButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Makes Dispose safe to call more than once; only the first call reaches the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ImageButton> e)
        {
            base.OnElementChanged(e);

            UpdateBitmap();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A new Source replaces the drawable, so the tint has to be applied again.
            if (e.PropertyName == ImageButton.SourceProperty.PropertyName)
                UpdateBitmap();
            else if (e.PropertyName == TintedImageButton.ForegroundProperty.PropertyName)
                UpdateBitmap();
        }

        private void UpdateBitmap()
        {
            try
            {
                if (_isDisposed)
                    return;

                // Plain ImageButtons get no tint.
                if (!(Element is TintedImageButton imageButton))
                    return;
                // Skips the tint once the shared element reports itself disposed. Any remaining
                // exception is swallowed, so a failed tint leaves the image as it was.
                if (!imageButton.IsDisposed)
                    SetColorFilter(imageButton.Foreground.ToAndroid());
            }
            catch (Exception)
            {
            }
        }
    }
}
