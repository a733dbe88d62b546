using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using AlteTia.Resources;

namespace AlteTia.Droid.DependencyServices
{
  /// <summary>
  /// Provides necessary methods for updating the Language settings and retrieving the
  /// Culture information from the system. 
  /// </summary>
  public class LocalizeService : ILocalizeService
  {
    /// <summary>
    /// Set's and stores the Language and Culture info.
    /// Without being set, the selected language would be lost when closing the app.
    /// </summary>
    /// <param name="cultureInfo">The selected language to update to.</param>
    public void SetLocale(CultureInfo cultureInfo)
    {
      // Set the language as the current one
      Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = cultureInfo;
      // Sets the culture for the current thread and also the defaults, so that threads created
      // later start with the same culture.
      CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = cultureInfo;
      // Without these defaults, pool threads would keep the previous culture.
      CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = cultureInfo;

      // Force clear of the cached date formats, since Android Mono runtime does not do that
      // automatically when the current culture is changed.
      Thread.CurrentThread.CurrentCulture.ClearCachedData();
      
      // Java does not have an understanding of dotnet's "zh-Hant"
      var iso = cultureInfo.TwoLetterISOLanguageName;
      // Supported languages are matched on the full culture name, for example "zh-Hant".
      // Everything else uses only the two-letter code.
      if (Metadata.SupportedLanguages.Any(l => l == cultureInfo.ToString()))
      {
            iso = cultureInfo.ToString();
      }

      var platformLocale = new Java.Util.Locale(iso);
      // Changes the JVM default locale, which GetCurrentCultureInfo reads back.
      Java.Util.Locale.Default = platformLocale;
      
    }
 
    public CultureInfo GetCurrentCultureInfo()
    {
      var netLanguage = "en";

      Java.Util.Locale androidLocale = Java.Util.Locale.Default;
      // Java writes locales as "de_CH", and .NET expects "de-CH".
      netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

      CultureInfo cultureInfo;
      try
      {
        cultureInfo = new CultureInfo(netLanguage);
      }
      catch (CultureNotFoundException)
      {
        // Falls back in two steps: first the language code alone via PlatformCulture, then
        // English, so this method never throws CultureNotFoundException.
        try
        {
          cultureInfo = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
        }
        catch (CultureNotFoundException)
        {
          cultureInfo = new CultureInfo("en"); // Fallback to English
        }
      }

      return cultureInfo;
    }

    /// <summary>
    /// Android and .NET refer to some languages differently.
    ///
    /// There are some helpers available in some cases when you have a Full .NET Framework behind you.
    /// However, this is Mono and it is a limited implementation.
    /// So we have to do it the crude way..
    /// </summary>
    /// <returns> A String with the .NET language/culture code.</returns>
    /// <param name="androidLanguage">The language to convert</param>
    private string AndroidToDotnetLanguage(string androidLanguage)
    {
      var netLanguage = androidLanguage;
      //certain languages need to be converted to CultureInfo equivalent
      switch (androidLanguage)
      {
        // Android locale names are matched exactly and case-sensitively after the underscore has
        // been replaced.
        case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
        case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
        case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
          netLanguage = "ms"; // closest supported
          break;
        case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
          netLanguage = "id-ID"; // correct code for .NET
          break;
        case "gsw-CH": // "Schwiizertüütsch (Swiss German)" not supported .NET culture
          netLanguage = "de-CH"; // closest supported
          break;
      }
      return netLanguage;
    }

    /// <summary>
    /// Not all languages/cultures supported by .NET are supported by Android.
    /// Which ones we can't use, we convert to compatible equivalent.
    /// </summary>
    /// <param name="platCulture"></param>
    /// <returns>The Dotnet language ready for CultureInfo(language) use</returns>
    private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the default

            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }

            return netLanguage;
        }
    }
}
