// Stand-in helper (Plugin.SecureStorage, Xamarin.Essentials Preferences): string pairs kept in a JSON file in the app's
// data folder (LocalApplicationData), read on every call, so each data folder sees only its own values.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

internal static class JsonFileStore
{
    static readonly object Gate = new object();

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
            File.WriteAllText(PathOf(file), JsonConvert.SerializeObject(values));
        }
    }

    static string PathOf(string file) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), file);

    static Dictionary<string, string> Load(string file) =>
        File.Exists(PathOf(file)) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(PathOf(file))) : new Dictionary<string, string>();
}
