/*
 * Lists the translators for each culture and the supported language codes, and checks during type
 * initialization that no code appears in both support lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AlteTia.Resources
{
    internal static partial class Metadata
    {
        public static Dictionary<CultureInfo, string[]> Translators = new Dictionary<CultureInfo, string[]>
        {
            { new CultureInfo("en"), new[] { "Alex Example" } },
            { new CultureInfo("de"), new[] { "Alex Example" } },
        };

        public static string TranslatorsContent
        {
            get
            {
                List<string> langs = new List<string>();
                foreach(var lang in Translators)
                {
                    // Each culture becomes a bold "DisplayName / NativeName:" header with its
                    // translators below it, one per line, and the blocks are separated by an empty
                    // line.
                    langs.Add("<b>" + lang.Key.DisplayName + " / " + lang.Key.NativeName + ":</b><br />" + string.Join("<br />", lang.Value));
                }
                return string.Join("<br /><br />", langs);
            }
        }

        public static string[] FullySupportedLanguages { get; } = new[]
        {
            "en",
            "de",
        };

        public static string[] PartialSupportedLanguages { get; } = new string[]
        {

        };

        /// <summary>
        /// Declared after the two lists it joins because field initializers in one file run in
        /// textual order; placed above them, Concat would receive null and fail.
        /// </summary>
        public static string[] SupportedLanguages { get; } = FullySupportedLanguages.Concat(PartialSupportedLanguages).ToArray();

        static Metadata()
        {
            // The static constructor runs once for the whole Metadata type, so a code such as "de"
            // listed in both arrays makes the first access to any non-constant Metadata member
            // fail with a TypeInitializationException.
            if (SupportedLanguages.Distinct().Count() != SupportedLanguages.Length)
            {
                throw new ApplicationException("At least one language is added as fully and partial supported!");
            }
        }
    }
}
