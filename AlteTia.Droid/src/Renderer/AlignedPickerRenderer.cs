/*
 * Picker renderer that aligns the native text for an AlignedPicker by mapping its TextAlignment to
 * Android gravity.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AlteTia.Core.Controls;

[assembly: ExportRenderer(typeof(AlignedPicker), typeof(AlteTia.Droid.Renderer.AlignedPickerRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class AlignedPickerRenderer : PickerRenderer
    {
        public AlignedPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Gravity is set only here, when an element is attached. Start, Center and End are
                // the only values mapped; any other value leaves the gravity unchanged.
                if (e.NewElement is AlignedPicker alignedPicker)
                {
                    switch (alignedPicker.TextAlignment)
                    {
                        case TextAlignment.Start:
                            Control.Gravity = GravityFlags.Start;
                            break;
                        case TextAlignment.Center:
                            Control.Gravity = GravityFlags.CenterHorizontal;
                            break;
                        case TextAlignment.End:
                            Control.Gravity = GravityFlags.End;
                            break;
                    }
                }
            }
        }
    }
}
