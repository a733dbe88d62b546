using System;
using System.Collections.Generic;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Helpers
{
    public static class FlagHelper
    {
        /// <summary>
        /// Search words for progress ("!undone" does not contain "!done") and what they match.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, Func<ProgressBaseModel, bool>> ProgressMatches = new Dictionary<string, Func<ProgressBaseModel, bool>>
        {
            { "!done", e => e.IsDone },
            { "!undone", e => !e.IsDone },
        };

        /// <summary>
        /// The progress search words as a search bar offers them.
        /// </summary>
        public static readonly Controls.SearchConfig ProgressSearchConfig = new Controls.SearchConfig("show_done", new List<string>(ProgressMatches.Keys).ToArray());
    }
}
