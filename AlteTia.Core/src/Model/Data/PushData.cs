using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// A received push message as kept by the push data file; ID tells stored messages apart.
    /// </summary>
    public class PushData
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime Received { get; set; }
        public string Icon { get; set; }
        public bool Sticky { get; set; }
        public Dictionary<string, string> CustomData { get; set; }

        [JsonIgnore]
        public bool HasIcon => !string.IsNullOrEmpty(Icon);

        /// <summary>
        /// Case-insensitive search in title and message; an empty filter matches all.
        /// </summary>
        public bool DoesMatch(string filter)
        {
            return string.IsNullOrEmpty(filter) || $"{Title}\n{Message}".ToLower().Contains(filter.ToLower());
        }
    }
}
