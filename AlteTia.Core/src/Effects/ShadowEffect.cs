/*
 * Carries shadow settings to a platform effect that is looked up by its name. Color comes from the
 * instance once it has been assigned; until then it comes from a default shared by all instances,
 * which starts transparent and is changed by SetDefaultColor.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Effects
{
    public partial class ShadowEffect : RoutingEffect
    {
        public float Radius { get; set; }

        public Color Color
        {
            get
            {
                return _hasLocalColor ? _localColor : _color;
            }
            set
            {
                _hasLocalColor = true;
                _localColor = value;
            }
        }

        private bool _hasLocalColor = false;

        public float DistanceX { get; set; }
        public float DistanceY { get; set; }

        public ShadowEffect() : base("ZalvaVex.ShadowEffect")
        {
        }

        static ShadowEffect()
        {
            _color = Color.Transparent;
        }

        /// <summary>
        /// Changes the color of every instance that has not set its own Color, including instances
        /// created earlier.
        /// </summary>
        public static void SetDefaultColor(Color color)
        {
            _color = color;
        }
    }
}
