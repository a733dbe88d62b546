/*
 * An ImageButton with a bindable Foreground color and an IsDisposed flag. Dispose frees nothing
 * itself; it only sets that flag and raises PropertyChanged the first time.
 */
using System;
using Xamarin.Forms;
namespace AlteTia.Core.Controls {
    public class TintedImageButton : ImageButton, IDisposable {
        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create ("Foreground", typeof (Color), typeof(TintedImageButton), new Color ());
        public Color Foreground {
            get => (Color)GetValue(ForegroundProperty);
            set {
                // An equal color is ignored, so setting the same color again raises no
                // notification.
                if (Foreground == value) return;
                SetValue(ForegroundProperty, value);
                OnPropertyChanged ();
            }
        }
        bool _isdisposed;
        public bool IsDisposed {
            get => _isdisposed;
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
