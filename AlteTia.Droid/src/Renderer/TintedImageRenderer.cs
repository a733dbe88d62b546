/*
 * Renders a TintedImage as a native ImageView. The Source drawable is loaded, recolored with
 * Foreground, and its alpha set from Foreground's alpha. This is redone on attach and on Source or
 * Foreground changes, after which Forms is told the native size changed.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AlteTia.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(TintedImage), typeof(AlteTia.Droid.Renderer.TintedImageRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class TintedImageRenderer : ViewRenderer<TintedImage, ImageView>
    {
        private bool _isDisposed;

        public TintedImageRenderer(Context context) : base(context)
        {
            // Automatic packaging is off because the ImageView is created explicitly in
            // OnElementChanged.
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TintedImage> e)
        {
            base.OnElementChanged(e);

            // The ImageView is created only on the first attach and reused if the element is
            // replaced later.
            if (e.OldElement == null)
                SetNativeControl(new ImageView(Context));

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case nameof(TintedImage.Source):
                    UpdateBitmap();
                    break;
                case nameof(TintedImage.Foreground):
                    UpdateBitmap();
                    break;
            }
        }

        private void UpdateBitmap(TintedImage previous = null)
        {
            try
            {
                if (_isDisposed)
                    return;

                // A disposed shared element is not redrawn.
                if (Element.IsDisposed)
                    return;

                // If the source cannot be resolved to a drawable, the image shown before stays
                // unchanged.
                var drawable = ResourceManager.GetDrawable(Context, Element.Source);
                if (drawable != null)
                {
                    // Mutate gives this view its own drawable state, so the filter does not
                    // recolor other users of the same resource.
                    var newDrawable = drawable.Mutate();

                    // With the same color used as multiplier and addend, each channel becomes
                    // source*c/255 + c, clamped to 255. For example, red (255,0,0) turns every
                    // pixel pure red.
                    newDrawable.SetColorFilter(new LightingColorFilter(Element.Foreground.ToAndroid(),
                        Element.Foreground.ToAndroid()));

                    // The Foreground alpha controls the opacity of the whole image.
                    newDrawable.Alpha = Element.Foreground.ToAndroid().A;
                    Control.SetImageDrawable(newDrawable);

                    ((IVisualElementController) Element).NativeSizeChanged();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
