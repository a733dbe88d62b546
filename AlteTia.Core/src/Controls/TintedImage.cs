/*
 * An FFImageLoading cached image with a bindable Foreground color, a string Source property and a
 * disposal flag that Dispose sets and announces through PropertyChanged.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
namespace AlteTia.Core.Controls {
    public class TintedImage : CachedImage, IDisposable {
        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create ("Foreground", typeof (Color), typeof(TintedImage), new Color ()),
        SourceProperty = BindableProperty.Create ("Source", typeof (string), typeof(TintedImage), null);
        public Color Foreground {
            get => (Color)GetValue(ForegroundProperty);
            set {
                if (Foreground == value) return;
                SetValue(ForegroundProperty, value);
                OnPropertyChanged ();
            }
        }
        /// <summary>
        /// Hides the base Source with a string bindable property of its own. Code that holds this
        /// control as a CachedImage reaches the base property instead.
        /// </summary>
        public new string Source {
            get => (string)GetValue(SourceProperty);
            set {
                if (string.Equals (Source, value, StringComparison.Ordinal)) return;
                SetValue (SourceProperty, value);
                OnPropertyChanged ();
            }
        }
        bool _isdisposed;
        public bool IsDisposed {
            get => _isdisposed;
            // The setter is private, so only Dispose sets this flag. It never returns to false,
            // and a second Dispose raises no new notification.
            private set {
                if (_isdisposed == value) return;
                _isdisposed = value;
                OnPropertyChanged ();
            }
        }
        public void Dispose () {
            IsDisposed = true;
        }
    }
}
