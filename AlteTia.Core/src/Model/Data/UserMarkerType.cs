/*
 * Six colours plus None, which is the default value 0.
 */
namespace AlteTia.Core.Model.Data {
    public enum UserMarkerType {
        None,
        Red,
        Green,
        Blue,
        Yellow,
        Purple,
        Aqua
    }
}
