/*
 * An image whose opacity follows a selection flag: a change to IsSelected runs a callback that
 * copies SelectedOpacity or UnselectedOpacity into Opacity. The two opacity values are plain
 * fields and are read only at that moment, so changing them later takes effect on the next
 * selection change.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls {
    public class SelectableImage : DatabaseImage {
        public static readonly BindableProperty IsSelectedProperty =
  BindableProperty.Create("IsSelected", typeof(bool), typeof(SelectableImage), false, propertyChanged: OnIsSelectedChanged);
        public bool IsSelected {
            get => (bool)GetValue(IsSelectedProperty);
            set {
                // Equal values are skipped. SetValue runs OnIsSelectedChanged before
                // OnPropertyChanged reports "IsSelected".
                if (IsSelected == value) return;
                SetValue(IsSelectedProperty, value);
                OnPropertyChanged();
            }
        }
        float _selectedOpacity, _unselectedOpacity;
        public float SelectedOpacity {
            get => _selectedOpacity;
            set {
                if (_selectedOpacity == value) return;
                _selectedOpacity = value;
                OnPropertyChanged();
            }
        }
        public float UnselectedOpacity {
            get => _unselectedOpacity;
            set {
                if (_unselectedOpacity == value) return;
                _unselectedOpacity = value;
                OnPropertyChanged();
            }
        }
        public SelectableImage () {
            _selectedOpacity = 1; _unselectedOpacity = 0.3f;
            // IsSelected still holds its default of false here, so a new image starts at opacity
            // 0.3.
            Opacity = IsSelected ? SelectedOpacity : UnselectedOpacity;
        }
        static void OnIsSelectedChanged (BindableObject bindable, object oldvalue, object newvalue) {
            var image = bindable as SelectableImage;
            // This also runs when a binding calls SetValue directly, bypassing the wrapper. For
            // example, true with the default opacities gives Opacity 1.
            if (image != null && newvalue is bool) {
                var IsSelected = (bool)newvalue;
                image.Opacity = IsSelected ? image.SelectedOpacity : image.UnselectedOpacity;
            }
        }
    }
}
