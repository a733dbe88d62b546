/*
 * Exposes a read-only header key for grouping.
 */
namespace AlteTia.Core.Model.Data {
    public interface IGroupHeader {
        string HeaderKey { get; }
    }
}
