/*
 * Callback signature that carries the new zoom level as a double.
 */
namespace AlteTia.Core.Controls {
    public delegate void ZoomChangedEventHandler(object sender, double zoom);
}
