/*
 * Extends the stock picker with a TextAlignment property that raises a property-changed
 * notification only when the value actually changes.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    public class AlignedPicker : Picker
    {
        private TextAlignment _textAlignment;

        public TextAlignment TextAlignment
        { 
            get => _textAlignment; 
            set 
            { 
                if (_textAlignment == value) return; 
                _textAlignment = value; 
                OnPropertyChanged(nameof(TextAlignment)); 
            } 
        }
    }
}
