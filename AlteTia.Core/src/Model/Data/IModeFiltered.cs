/*
 * Gives an item a settable mode string.
 */
namespace AlteTia.Core.Model.Data {
    public interface IModeFiltered {
        string Mode { get; set; }
    }
}
