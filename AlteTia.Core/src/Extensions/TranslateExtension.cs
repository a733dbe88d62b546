/*
 * Supplies localized text to XAML by looking Text up in the app's resource strings. A null key
 * gives an empty string, and a key with no text gives a visible MISSING marker. When StringFormat
 * is set, the translation is passed to it as the {0} argument.
 */
using System;
using JetBrains.Annotations;
using AlteTia.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Extensions
{
    [ContentProperty("Text")]
    [PublicAPI]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            // The lookup uses the current UI culture.
            string translation = AppResources.ResourceManager.GetString(Text);
            if (string.IsNullOrEmpty(translation))
            {
                return $"+++ MISSING: {Text} +++";
            }

            if (!string.IsNullOrEmpty(StringFormat))
            {
                return string.Format(StringFormat, translation);
            }

            return translation;
        }
    }
}
