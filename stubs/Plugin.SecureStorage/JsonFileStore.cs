// Stand-in helper (Plugin.SecureStorage, Xamarin.Essentials Preferences): string pairs kept in a JSON file in the app's
// data folder (LocalApplicationData). Read again whenever the path or the file's time changes, so each data folder
// sees only its own values.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

internal static class JsonFileStore
{
    static readonly object Gate = new object();
    static string _path;
    static DateTime _written;
    static Dictionary<string, string> _values;

    internal static string Get(string file, string key)
    {
        lock (Gate)
            return Load(file).TryGetValue(key, out var value) ? value : null;
    }

    internal static void Set(string file, string key, string value)
    {
        lock (Gate)
        {
            var values = Load(file);
            if (value == null) values.Remove(key); else values[key] = value;
            File.WriteAllText(_path, JsonConvert.SerializeObject(values));
            _written = File.GetLastWriteTimeUtc(_path);
        }
    }

    static Dictionary<string, string> Load(string file)
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), file);
        var written = File.GetLastWriteTimeUtc(path);
        if (path != _path || written != _written)
        {
            _values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            _path = path;
            _written = written;
        }
        return _values;
    }
}
