/*
 * Prepares one push message for display by copying the navigation parameter into bindable,
 * read-only properties, and raises change notifications only for values that differ. Prepare sets
 * the title, the received time and the body, then the optional header image, footer image and
 * extended text taken from the message's custom data.
 */
using System;
using System.Linq;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Resources;
using AlteTia.Resources;

namespace AlteTia.Core.ViewModels
{
    public class PushMessageViewModel : MvxViewModel<PushData>
    {
        private string _title;

        public string Title
        {
            get => _title;

            private set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private DateTime _received;

        public DateTime Received
        {
            get => _received;

            private set
            {
                if (DateTime.Equals(_received, value))
                {
                    return;
                }
                _received = value;
                RaisePropertyChanged(nameof(Received));
            }
        }

        private string _content;

        public string Content
        {
            get => _content;

            private set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal))
                {
                    return;
                }
                _content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        private string _extendedContent;

        public string ExtendedContent
        {
            get => _extendedContent;

            private set
            {
                if (string.Equals(_extendedContent, value, StringComparison.Ordinal))
                {
                    return;
                }
                _extendedContent = value;
                RaisePropertyChanged(nameof(ExtendedContent));
            }
        }

        private string _headerImage;

        public string HeaderImage
        {
            get => _headerImage;

            private set
            {
                if (string.Equals(_headerImage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _headerImage = value;
                RaisePropertyChanged(nameof(HeaderImage));
            }
        }

        private string _footerImage;

        public string FooterImage
        {
            get => _footerImage;

            private set
            {
                if (string.Equals(_footerImage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _footerImage = value;
                RaisePropertyChanged(nameof(FooterImage));
            }
        }

        public override void Prepare(PushData parameter)
        {
            // Both null and empty titles fall back to the localized default title.
            Title = !string.IsNullOrEmpty(parameter.Title) ? parameter.Title : AppResources.PushMessageViewModel_Title_Fallback;
            Received = parameter.Received;
            // Carriage returns are dropped and newlines become HTML line breaks, so "a\r\nb"
            // becomes "a<br />b".
            Content = parameter.Message.Replace("\r", string.Empty).Replace("\n", "<br />");

            // A null or empty CustomData returns early, which leaves HeaderImage, FooterImage and
            // ExtendedContent at null.
            if (!(parameter.CustomData?.Any() ?? false))
            {
                return;
            }

            // Each of the three keys is optional and is read independently of the others; their
            // values are assigned as given.
            if (parameter.CustomData.ContainsKey("header"))
            {
                HeaderImage = parameter.CustomData["header"];
            }
            if (parameter.CustomData.ContainsKey("footer"))
            {
                FooterImage = parameter.CustomData["footer"];
            }

            if (parameter.CustomData.ContainsKey("extended"))
            {
                ExtendedContent = parameter.CustomData["extended"];
            }
        }
    }
}
