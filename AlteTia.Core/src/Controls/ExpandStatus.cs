/*
 * Four states of expanding or collapsing, two transitional and two settled.
 */
namespace AlteTia.Core.Controls {
    public enum ExpandStatus {
        Expanding,
        Expanded,
        Collapsing,
        Collapsed
    }
}
