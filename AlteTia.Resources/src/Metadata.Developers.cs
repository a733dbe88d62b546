namespace AlteTia.Resources
{
    internal static partial class Metadata
    {
        /// <summary>
        /// The project name on Crowdin which hosts the community TranslationProject project
        /// </summary>
        /// <remarks>
        /// Leave this empty if no public translation is to be supported
        /// </remarks>
        public const string PUBLIC_TRANSLATION_PROJECT = "";
    }
}
