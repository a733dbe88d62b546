namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// A platform culture name such as "de-CH" or "de_CH", split into its language code.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }

        public string LanguageCode { get; }
    }
}
