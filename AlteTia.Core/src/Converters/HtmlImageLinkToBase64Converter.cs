/*
 * Rewrites image references in an HTML string into inline base64 data URIs, so the HTML carries
 * its images with it. Two passes run in order. The first handles database-image: references,
 * loaded as stored bytes from the image repository. The second handles embedded-image: references,
 * read from resources in the AlteTia.Resources assembly. A reference that resolves to no usable
 * bytes gets a fallback icon from the repository, and one whose processing throws is blanked to an
 * empty attribute value. Non-string values pass through unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MvvmCross;
using AlteTia.Core.Repositories;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    public class HtmlImageLinkToBase64Converter : IValueConverter
    {
        /// <summary>
        /// The field is static and filled only once, so every converter instance shares the
        /// repository resolved by the first constructor.
        /// </summary>
        private static IImageDatabaseRepository _imageDatabaseRepository;

        public HtmlImageLinkToBase64Converter()
        {
            _imageDatabaseRepository ??= Mvx.IoCProvider.Resolve<IImageDatabaseRepository>();
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The fallback icon is fetched once, before both passes, and both passes reuse it. The
            // lookup sits outside the try blocks, so a repository failure there propagates out of
            // Convert.
            if (value is string html)
            {
                // Fallback image
                Model.Data.ImageEntry fallbackImage = _imageDatabaseRepository.GetFirstMatchingEntry(e => e.Name == "Icon_Fallback.png");

                // Database Images
                int indexOf = html.IndexOf("database-image:", StringComparison.Ordinal);
                // The loop ends because each pass resumes the search after the current marker.
                // It tests > 0, so a marker at index 0 is never processed.
                while (indexOf > 0)
                {
                    // A reference runs from its marker to the next double quote. A marker with no
                    // closing quote after it gives -1 here, and Substring then throws out of
                    // Convert, because this step is outside the try.
                    int indexOfStringEnd = html.IndexOf("\"", indexOf, StringComparison.Ordinal);

                    // For example, src="database-image:Photo.jpg" yields imageName
                    // database-image:Photo.jpg.
                    string imageName = html.Substring(indexOf, indexOfStringEnd - indexOf);
                    
                    try
                    {
                        // The name always contains the marker's colon, so the split has at least
                        // two parts. If the name has a further colon, only the text between the
                        // first two colons is kept.
                        string[] splittedName = imageName.Split(':');

                        if (splittedName.Length != 0 && !string.IsNullOrEmpty(splittedName[1]))
                        {
                            string name = splittedName[1]?.Trim();
                            Model.Data.ImageEntry image = _imageDatabaseRepository.GetFirstMatchingEntry(e => e.Name == name);

                            // Detect mime type
                            string mimeType = "png";
                            // Only a .jpg suffix switches the type to jpg; any other name, .jpeg
                            // included, is labeled png.
                            if (name?.EndsWith(".jpg") == true)
                            {
                                mimeType = "jpg";
                            }

                            // A missing entry or empty data uses the fallback icon. If the
                            // fallback itself is missing, reading its Data throws into the catch
                            // and the reference is blanked.
                            if (image != null && image.Data.Length > 0)
                            {
                                // Replace swaps every occurrence of the quoted reference, so
                                // repeated uses of one image are all converted in one step. A
                                // match needs a quote directly before the marker; otherwise
                                // nothing changes and the search moves on. Photo.jpg above becomes
                                // "data:image/jpg;base64,…".
                                html = html.Replace("\"" + imageName + "\"",
                                    "\"data:image/" + mimeType + ";base64," +
                                    System.Convert.ToBase64String(image.Data) + "\"");
                            }
                            else
                            {
                                html = html.Replace("\"" + imageName + "\"",
                                    "\"data:image/" + mimeType + ";base64," +
                                    System.Convert.ToBase64String(fallbackImage.Data) + "\"");
                            }
                        }
                        else
                        {
                            html = html.Replace("\"" + imageName + "\"",
                                "\"data:image/png;base64," +
                                System.Convert.ToBase64String(fallbackImage.Data) + "\"");
                        }
                    }
                    catch
                    {
                        // Clearing the reference drops an image that could not be resolved.
                        html = html.Replace("\"" + imageName + "\"", "\"\"");
                    }
                    
                    // After a successful swap, the text at this position starts with data: instead
                    // of the marker, so the next search finds the following reference.
                    indexOf = html.IndexOf("database-image:", indexOf + 1, StringComparison.Ordinal);
                }
                
                // Embedded Images
                indexOf = html.IndexOf("embedded-image:", StringComparison.Ordinal);
                // Uses the same scan as the database pass, but with the embedded-image: marker.
                // Base64 text contains no colon or hyphen, so data inserted by the first pass
                // cannot produce a marker.
                while (indexOf > 0)
                {
                    int indexOfStringEnd = html.IndexOf("\"", indexOf, StringComparison.Ordinal);

                    string imageName = html.Substring(indexOf, indexOfStringEnd - indexOf);

                    try
                    {
                        string[] splittedName = imageName.Split(':');

                        if (splittedName.Length != 0 && !string.IsNullOrEmpty(splittedName[1]))
                        {
                            string name = splittedName[1]?.Trim();
                            // Names map to embedded resources under
                            // "AlteTia.Resources.Images.". An unknown name returns a null
                            // stream, and CopyTo then throws into the catch.
                            Stream imageStream = typeof(ResourceAccess).GetTypeInfo().Assembly.GetManifestResourceStream("AlteTia.Resources.Images." + name);

                            // The resource is copied into memory so its length can be checked and
                            // its bytes encoded in one go.
                            MemoryStream ms = new MemoryStream();
                            imageStream.CopyTo(ms);

                            byte[] image = ms.ToArray();

                            // Detect mime type
                            string mimeType = "png";
                            if (name?.EndsWith(".jpg") == true)
                            {
                                mimeType = "jpg";
                            }

                            // ToArray never returns null, so in practice only an empty resource
                            // reaches the fallback.
                            if (image != null && image.Length > 0)
                            {
                                html = html.Replace("\"" + imageName + "\"",
                                    "\"data:image/" + mimeType + ";base64," +
                                    System.Convert.ToBase64String(image) + "\"");
                            }
                            else
                            {
                                html = html.Replace("\"" + imageName + "\"",
                                    "\"data:image/" + mimeType + ";base64," +
                                    System.Convert.ToBase64String(fallbackImage.Data) + "\"");
                            }
                        }
                        else
                        {
                            html = html.Replace("\"" + imageName + "\"",
                                "\"data:image/png;base64," +
                                System.Convert.ToBase64String(fallbackImage.Data) + "\"");
                        }
                    }
                    catch
                    {
                        // As above, blanking the reference drops an image that could not be resolved.
                        html = html.Replace("\"" + imageName + "\"", "\"\"");
                    }

                    indexOf = html.IndexOf("embedded-image:", indexOf + 1, StringComparison.Ordinal);
                }

                return html;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
