/*
 * A grid with three columns: the two outer columns size to their content and the middle column
 * takes the remaining width.
 */
using Xamarin.Forms;
namespace AlteTia.Core.Controls {
    public class SettingsGrid : Grid {
        public SettingsGrid () {
            ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
        }
    }
}
