/*
 * Attaches a pinch gesture to a content view and multiplies the content's Scale by each update's
 * factor. The result is clamped to the bindable MinScale and MaxScale range, which defaults to 1
 * to 4.
 */
using System;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// Scales its content with a pinch, kept between MinScale and MaxScale.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        public static readonly BindableProperty MinScaleProperty = BindableProperty.Create(nameof(MinScale), typeof(double), typeof(PinchToZoomContainer), 1d);

        public static readonly BindableProperty MaxScaleProperty = BindableProperty.Create(nameof(MaxScale), typeof(double), typeof(PinchToZoomContainer), 4d);

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            // Only Running updates change the scale. For example, a scale of 3.5 times a factor of
            // 1.2 gives 4.2, which is clamped to 4. Math.Max is applied last, so MinScale wins if
            // it exceeds MaxScale.
            pinch.PinchUpdated += (s, e) =>
            {
                // Each update's Scale is relative to the previous one.
                if (Content != null && e.Status == GestureStatus.Running)
                    Content.Scale = Math.Max(MinScale, Math.Min(MaxScale, Content.Scale * e.Scale));
            };
            GestureRecognizers.Add(pinch);
        }

        public double MinScale
        {
            get => (double)GetValue(MinScaleProperty);
            set => SetValue(MinScaleProperty, value);
        }

        public double MaxScale
        {
            get => (double)GetValue(MaxScaleProperty);
            set => SetValue(MaxScaleProperty, value);
        }
    }
}
