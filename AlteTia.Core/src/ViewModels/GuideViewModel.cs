/*
 * Builds the HTML shown for one guide. Prepare stores the Guide passed in by navigation. The
 * Content getter fills a template from ICoreService with the guide title, four theme colours
 * converted to hex, the system padding as CSS, and the guide body after its quoted references are
 * resolved. Content is rebuilt on every read, so SetSystemPadding only has to store the new inset
 * and raise a change notification for the view to read it again. ModifyContent resolves references
 * in three passes: localized strings first, then images from the image database, then embedded
 * assembly resources, with a fallback image for names that yield no data.
 */
using System;
using System.Linq;
using System.Reflection;
using MvvmCross;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Receives its Guide through Prepare; Title and Content read _currentGuide without a null
    /// check, so neither may be read before Prepare has run.
    /// </summary>
    public class GuideViewModel : MvxViewModel<Guide>
    {
        #region Fields

        private readonly ICoreService _coreService;

        /// <summary>
        /// Inset around the page content; it is zero on every side until the view calls
        /// SetSystemPadding.
        /// </summary>
        private Thickness _systemPadding;

        private Guide _currentGuide;

        #endregion

        #region Properties

        public string Title => _currentGuide.Title;

        public string Content
        {
            get
            {
                // Each of the four resource keys must hold a Color; a missing key or a value of
                // another type throws here.
                var textColor = GetHexString((Color)Application.Current.Resources["DefaultTextColor"]);
                var accentColor = GetHexString((Color)Application.Current.Resources["AccentColor"]);
                var darkBackgroundColor = GetHexString((Color)Application.Current.Resources["DarkBackgroundColor"]);
                var darkerBackgroundColor = GetHexString((Color)Application.Current.Resources["DarkerBackgroundColor"]);

                // Each placeholder is replaced wherever it occurs. CONTENT is replaced last, so
                // placeholder text inside the guide body itself is inserted literally and not
                // substituted.
                return _coreService.GetGuideTemplate()
                                   .Replace("$(TITLE)", Title)
                                   .Replace("$(DefaultTextColor)", textColor)
                                   .Replace("$(AccentColor)", accentColor)
                                   .Replace("$(DarkBackgroundColor)", darkBackgroundColor)
                                   .Replace("$(DarkerBackgroundColor)", darkerBackgroundColor)
                                   .Replace("$(SystemPadding)", GetSystemPaddingString())
                                   .Replace("$(CONTENT)", ModifyContent(_currentGuide.Content));
            }
        }

        #endregion

        #region Constructors

        public GuideViewModel(ICoreService coreService)
        {
            _coreService = coreService;

            _systemPadding = new Thickness(0);
        }

        #endregion

        #region Methods

        /// <summary>
        /// MvvmCross navigation calls this with the Guide to show before the view binds; it only
        /// stores the reference.
        /// </summary>
        public override void Prepare(Guide parameter)
        {
            _currentGuide = parameter;
        }

        /// <summary>
        /// The view calls this with the platform's safe-area inset; raising the change for Content
        /// makes bindings rebuild the whole HTML with the new padding.
        /// </summary>
        public void SetSystemPadding(Thickness padding)
        {
            _systemPadding = padding;

            RaisePropertyChanged(() => Content);
        }

        private string GetSystemPaddingString()
        {
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even number,
            // so a top of 20.5 becomes 20 and 21.5 becomes 22.
            var top = Convert.ToInt32(_systemPadding.Top);
            var right = Convert.ToInt32(_systemPadding.Right);
            var bottom = Convert.ToInt32(_systemPadding.Bottom);
            var left = Convert.ToInt32(_systemPadding.Left);

            // The order follows the CSS padding shorthand (top, right, bottom, left), not the
            // Thickness constructor order; Thickness(0, 44, 0, 34) gives "44px 0px 34px 0px".
            return $"{top}px {right}px {bottom}px {left}px";
        }

        /// <summary>
        /// Turns quoted references into final values: "resx:Key" becomes a localized string,
        /// "database-image:Name" and "embedded-image:Name" become base64 data URIs. Each loop
        /// resumes its search after the reference it found.
        /// </summary>
        private string ModifyContent(string content)
        {
            // A null or empty body is returned unchanged, so the repository is never resolved for
            // guides without content.
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            var imageRepository = Mvx.IoCProvider.Resolve<IImageDatabaseRepository>();
            // Looked up once per call and reused by both image passes wherever a name is empty or
            // its data is missing.
            var fallBackImage = imageRepository.GetFirstMatchingEntry<ImageEntry>(e => e.Name == "Icon_Fallback.png");

            //resx:
            for (var startIndex = content.IndexOf("resx:", StringComparison.Ordinal); startIndex > 0; startIndex = content.IndexOf("resx:", startIndex + 1, StringComparison.Ordinal))
            {
                // The reference runs up to the next double quote. For "resx:Greeting" in the body,
                // refText is resx:Greeting without the quotes.
                var endIndex = content.IndexOf("\"", startIndex, StringComparison.Ordinal);
                var refText = content.Substring(startIndex, endIndex - startIndex);

                try
                {
                    var refArray = refText.Split(new[] { ':' });
                    if (refArray.Length != 0 && !string.IsNullOrEmpty(refArray[1]))
                    {
                        var resKey = refArray[1]?.Trim();
                        // Both surrounding quotes are replaced along with the reference, so a
                        // localized string is inserted bare, while image data URIs stay quoted.
                        content = content.Replace("\"" + refText + "\"", AppResources.ResourceManager.GetString(resKey));
                    }
                    else
                    {
                        // An empty key leaves an empty quoted value where the reference was.
                        content = content.Replace("\"" + refText + "\"", "\"" + "\"");
                    }
                }
                catch
                {
                }
            }

            //database-image:
            for (var startIndex = content.IndexOf("database-image:", StringComparison.Ordinal); startIndex > 0; startIndex = content.IndexOf("database-image:", startIndex + 1, StringComparison.Ordinal))
            {
                var endIndex = content.IndexOf("\"", startIndex, StringComparison.Ordinal);
                var refText = content.Substring(startIndex, endIndex - startIndex);

                try
                {
                    string[] refArray = refText.Split(new[] { ':' });
                    if (refArray.Length != 0 && !string.IsNullOrEmpty(refArray[1]))
                    {
                        var name = refArray[1]?.Trim();
                        var image = imageRepository.GetFirstMatchingEntry<ImageEntry>(e => e.Name == name);

                        var format = "png";
                        // Only a .jpg suffix switches the MIME type; any other name, .jpeg
                        // included, is labelled png.
                        if (name?.EndsWith(".jpg") ?? false)
                        {
                            format = "jpg";
                        }

                        if (image != null && image.Data.Length != 0)
                        {
                            // Photo.jpg with stored data becomes "data:image/jpg;base64,…" inside
                            // the same quotes.
                            content = content.Replace("\"" + refText + "\"", "\"" + "data:image/" + format + ";base64," + Convert.ToBase64String(image.Data) + "\"");
                        }
                        else
                        {
                            content = content.Replace("\"" + refText + "\"", "\"" + "data:image/" + format + ";base64," + Convert.ToBase64String(fallBackImage.Data) + "\"");
                        }
                    }
                    else
                    {
                        content = content.Replace("\"" + refText + "\"", "\"" + "data:image/png;base64," + Convert.ToBase64String(fallBackImage.Data) + "\"");
                    }
                }
                catch
                {
                    // If resolving fails, the reference becomes an empty quoted value.
                    content = content.Replace("\"" + refText + "\"", "\"" + "\"");
                }
            }

            //embedded-image:
            for (var startIndex = content.IndexOf("embedded-image:", StringComparison.Ordinal); startIndex > 0; startIndex = content.IndexOf("embedded-image:", startIndex + 1, StringComparison.Ordinal))
            {
                var endIndex = content.IndexOf("\"", startIndex, StringComparison.Ordinal);
                var refText = content.Substring(startIndex, endIndex - startIndex);

                try
                {
                    var refArray = refText.Split(new[] { ':' });
                    if (refArray.Length != 0 && !string.IsNullOrEmpty(refArray[1]))
                    {
                        var name = refArray[1]?.Trim();

                        var assembly = typeof(ResourceAccess).GetTypeInfo().Assembly;
                        // Names are looked up as manifest resources under the
                        // AlteTia.Resources.Images prefix in the assembly that contains
                        // ResourceAccess. An unknown name gives a null stream, the copy throws,
                        // and the catch below leaves an empty quoted value.
                        var stream = assembly.GetManifestResourceStream($"AlteTia.Resources.Images.{name}");

                        var memoryStream = new System.IO.MemoryStream();
                        stream.CopyTo(memoryStream);
                        var data = memoryStream.ToArray();

                        var format = "png";
                        if (name?.EndsWith(".jpg") == true)
                        {
                            format = "jpg";
                        }

                        if (data != null && data.Length != 0)
                        {
                            content = content.Replace("\"" + refText + "\"", "\"" + "data:image/" + format + ";base64," + Convert.ToBase64String(data) + "\"");
                        }
                        else
                        {
                            content = content.Replace("\"" + refText + "\"", "\"" + "data:image/" + format + ";base64," + Convert.ToBase64String(fallBackImage.Data) + "\"");
                        }
                    }
                    else
                    {
                        content = content.Replace("\"" + refText + "\"", "\"" + "data:image/png;base64," + Convert.ToBase64String(fallBackImage.Data) + "\"");
                    }
                }
                catch
                {
                    content = content.Replace("\"" + refText + "\"", "\"" + "\"");
                }
            }

            return content;
        }

        /// <summary>
        /// Each channel of a Xamarin.Forms Color is a double from 0 to 1, scaled to 0–255 and
        /// truncated; alpha is dropped. R=1, G=0.5, B=0 gives 255, 127, 0, so the result is
        /// "#FF7F00".
        /// </summary>
        public static string GetHexString(Color color)
        {
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);

            var hex = $"#{red:X2}{green:X2}{blue:X2}";
            return hex;
        }

        #endregion
    }
}
