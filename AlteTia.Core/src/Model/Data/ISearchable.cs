/*
 * An item with a key that decides for itself whether it matches a filter string.
 */
namespace AlteTia.Core.Model.Data {
    public interface ISearchable {
        string Key { get; }

        bool DoesMatch(string filter);
    }
}
