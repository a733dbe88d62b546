using System.Collections.Generic;

namespace AlteTia.Core.Helpers
{
    /// <summary>
    /// Dictionary whose indexer returns default for a missing key and adds or replaces on set;
    /// serializes as a plain JSON object.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public new TValue this[TKey key]
        {
            get => TryGetValue(key, out var value) ? value : default;
            set => base[key] = value;
        }
    }
}
