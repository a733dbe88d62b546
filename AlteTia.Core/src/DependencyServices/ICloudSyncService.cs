/*
 * Key-value string storage in a cloud; reads also return a timestamp, and DataChanged reports
 * which key changed.
 */
namespace AlteTia.Core.DependencyServices {
    public interface ICloudSyncService {
        bool SupportCloudSync { get; }

        event CloudDataChanged DataChanged;

        void StoreString(string key, string value);
        string ReceiveString(string key, out ulong timestamp);
        void Delete(string key);
    }
}
