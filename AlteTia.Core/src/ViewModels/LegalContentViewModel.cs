/*
 * Shows one legal text, chosen by its navigation parameters, as a title and a body. Prepare sets
 * the title, then reads the body from a named legal resource stream through GetContent and stores
 * it in Content, which the view binds to.
 */
using MvvmCross.ViewModels;
using AlteTia.Resources;
using System;
using System.Globalization;
using System.IO;
using Xamarin.Essentials;

namespace AlteTia.Core.ViewModels
{
    public class LegalContentViewModel : MvxViewModel<string[]>
    {
        private string _title;
        public string Title
        {
            get => _title;
            private set
            {
                // Ordinal comparison skips the change notification when the same text is assigned
                // again, so bound views are not refreshed for nothing.
                if (String.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private string _content;
        public string Content
        {
            get => _content;
            private set
            {
                if (String.Equals(_content, value, StringComparison.Ordinal))
                {
                    return;
                }
                _content = value;
                RaisePropertyChanged(() => Content);
            }
        }


        /// <summary>
        /// Sets up the view: first parameter = header title, second parameter = resource file name
        /// Try to get localized content first, if that isn't possible use default value (probably english)
        /// Replaces all occurrences of %AppName% with the name of the app
        /// </summary>
        /// <param name="parameter"></param>
        public override void Prepare(string[] parameter)
        {
            Title = parameter[0];
            // The language prefix comes from the current culture, e.g. a German device and file
            // "imprint.txt" give "de.imprint.txt".
            string localizedContent = GetContent(CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() + "." + parameter[1]);
            // An empty localized text counts as missing, just like a missing resource, and causes
            // the unprefixed file name to be read instead.
            string defaultContent = !string.IsNullOrEmpty(localizedContent) ? localizedContent : GetContent(parameter[1]);
            // When neither resource exists, Content stays null and no replacement is attempted.
            Content = defaultContent?.Replace("%AppName%", AppInfo.Name);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Show ViewModel", new System.Collections.Generic.Dictionary<string, string> { { "viewModel", GetType().Name + "->" + Title } });
        }

        /// <summary>
        /// Returns null when no resource stream has the given name, otherwise the whole stream read
        /// as text; disposing the reader also closes the stream.
        /// </summary>
        private string GetContent(string file)
        {
            Stream resourceStream =
                ResourceAccess.GetLegalStreamForName(file);

            if (resourceStream == null)
            {
                return null;
            }

            using (StreamReader sr = new StreamReader(resourceStream))
            {
                return sr.ReadToEnd();
            }

        }
    }
}
