/*
 * Holds ShadowEffect's colors: one per instance and one shared by all instances.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Effects
{
    public partial class ShadowEffect
    {
        private Color _localColor;
        private static Color _color;
    }
}
