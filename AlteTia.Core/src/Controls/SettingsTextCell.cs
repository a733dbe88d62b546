/*
 * A text cell with an Icon string held in a plain field rather than a bindable property. A change
 * raises PropertyChanged.
 */
using System;
using Xamarin.Forms;
namespace AlteTia.Core.Controls {
    public class SettingsTextCell : TextCell {
        string _icon;
        public new string Icon {
            get => _icon;
            set {
                if (string.Equals (_icon, value, StringComparison.Ordinal)) return;
                _icon = value;
                OnPropertyChanged ();
            }
        }
    }
}
