// Stand-in for Plugin.SecureStorage: the device keystore is a file in the app's data folder, so values survive a restart.
namespace Plugin.SecureStorage
{
    public interface ISecureStorage
    {
        string GetValue(string key, string defaultValue = null);
        bool SetValue(string key, string value);
    }

    public static class CrossSecureStorage
    {
        public static bool IsSupported => true;
        public static ISecureStorage Current { get; } = new FileSecureStorage();

        class FileSecureStorage : ISecureStorage
        {
            public string GetValue(string key, string defaultValue = null) => JsonFileStore.Get("securestorage.json", key) ?? defaultValue;
            public bool SetValue(string key, string value) { JsonFileStore.Set("securestorage.json", key, value); return true; }
        }
    }
}
