/*
 * A sealed text cell that adds nothing to SettingsTextCell.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls {
    public sealed class SettingsActionCell : SettingsTextCell {
        public SettingsActionCell () : base () { }
    }
}
