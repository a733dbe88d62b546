/*
 * Chooses between a flat list and a grouped presentation.
 */
namespace AlteTia.Core.Model.Data {
    public enum GroupDisplay {
        List,
        Grouped
    }
}
