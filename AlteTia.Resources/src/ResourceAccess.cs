using System.IO;
using System.Reflection;

namespace AlteTia.Resources
{
    /// <summary>
    /// Wraps access methods for embedded resource data
    /// </summary>
    public static class ResourceAccess
    {
        /// <summary>
        /// Base path for resources of type icon
        /// </summary>
        public const string ICON_BASE_PATH = "AlteTia.Resources.Images.";

        /// <summary>
        /// Gets the Path for an icon
        /// </summary>
        /// <param name="type">Name of the icon file</param>
        /// <returns>Path for the icon</returns>
        public static string GetIconPathForType(string type)
        {
            // Manifest resource names join folders with dots, so type is the file name without
            // ".png". Matching is case-sensitive.
            return ICON_BASE_PATH + type + ".png";
        }

        /// <summary>
        /// Gets the stream to load icon content
        /// </summary>
        /// <param name="type">Name of the icon</param>
        /// <returns>Stream</returns>
        public static Stream GetIconStreamForType(string type)
        {
            // Returns null rather than throwing when no resource matches. The caller owns the
            // returned stream and must dispose it.
            return typeof(ResourceAccess).GetTypeInfo().Assembly.GetManifestResourceStream(GetIconPathForType(type));
        }

        /// <summary>
        /// Base path for resources of type guide
        /// </summary>
        public const string GUIDE_BASE_PATH = "AlteTia.Resources.Guides.";

        /// <summary>
        /// Gets the Path for a guide
        /// </summary>
        /// <param name="name">Name of the guide file</param>
        /// <returns>Path for the guide</returns>
        public static string GetGuidePathForName(string name)
        {
            // Same naming rule as icons, with ".htm" appended; pass the name without the
            // extension.
            return GUIDE_BASE_PATH + name + ".htm";
        }

        /// <summary>
        /// Gets the stream to load guide content
        /// </summary>
        /// <param name="name">Name of the guide</param>
        /// <returns>Stream</returns>
        public static Stream GetGuideStreamForName(string name)
        {
            // Null when no guide of that name is embedded. The caller disposes the stream.
            return typeof(ResourceAccess).GetTypeInfo().Assembly.GetManifestResourceStream(GetGuidePathForName(name));
        }

        /// <summary>
        /// Base path for resources of type legal
        /// </summary>
        public const string LEGAL_BASE_PATH = "AlteTia.Resources.Legal.";

        /// <summary>
        /// Gets the Path for a legal document
        /// </summary>
        /// <param name="name">Name of the legal file</param>
        /// <returns>Path for the legal document</returns>
        public static string GetLegalPathForName(string name)
        {
            // Same naming rule, with ".htm" appended.
            return LEGAL_BASE_PATH + name + ".htm";
        }

        /// <summary>
        /// Gets the stream to load legal content
        /// </summary>
        /// <param name="name">Name of the legal document</param>
        /// <returns>Stream</returns>
        public static Stream GetLegalStreamForName(string name)
        {
            // Null when no legal document of that name is embedded. The caller disposes the
            // stream.
            return typeof(ResourceAccess).GetTypeInfo().Assembly.GetManifestResourceStream(GetLegalPathForName(name));
        }
    }
}
