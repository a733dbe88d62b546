/*
 * Xamarin.Forms effect that gives a native TextView a text shadow. The radius, offsets and color
 * are copied from the matching shared ShadowEffect on the element.
 */
using System;
using System.Linq;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("ZalvaVex")]
[assembly: ExportEffect(typeof(AlteTia.Droid.Effects.ShadowEffect), "ShadowEffect")]

namespace AlteTia.Droid.Effects
{
    public class ShadowEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                // If the control is not a TextView, label is null. SetShadowLayer then throws, and
                // the exception is caught and logged.
                var label = Control as TextView;
                // The first shared ShadowEffect attached to the element supplies the values. If
                // there is none, nothing is changed.
                var effect = (AlteTia.Core.Effects.ShadowEffect)Element.Effects.FirstOrDefault(e => e is AlteTia.Core.Effects.ShadowEffect);
                if (effect != null)
                {
                    float radius = effect.Radius;
                    float dX = effect.DistanceX;
                    float dY = effect.DistanceY;
                    Android.Graphics.Color color = effect.Color.ToAndroid();
                    label.SetShadowLayer(radius, dX, dY, color);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot set property on attached control. Error: {0}", ex.Message);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
