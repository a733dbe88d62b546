/*
 * Hands out per-platform service keys and derives sets of feature names from
 * InAppPurchaseUnlockMapping. The two key lookups switch on the platform string and throw
 * NotSupportedException for anything they do not cover. The three GetDefaultLocked methods walk
 * every product's unlock tokens, keep those with a given prefix and collect the part after the
 * first colon, so each result holds every name that some product's tokens unlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteTia.Resources
{
    internal static partial class Metadata
    {
        public enum AdMobType { Root, Banner, Interstitial, Rewarded }

        /// <summary>
        /// Platform matching is exact and case-sensitive, so "android", an empty string or null
        /// falls to the default branch and throws.
        /// </summary>
        public static string GetAppCenterSecret(string platform)
        {
            switch (platform)
            {
                case "Android":
                    return "<APPCENTER_ANDROID_SECRET>";

                case "iOS":
                    return "<APPCENTER_IOS_SECRET>";

                default:
                    throw new NotSupportedException();
            }
        }

        public static string GetAdMobSecret(string platform, AdMobType type)
        {
            // When a type has no return in its platform case, control breaks out of the inner
            // switch and reaches the throw below; for iOS that includes AdMobType.Rewarded.
            switch (platform)
            {
                case "Android":
                    switch (type)
                    {
                        case AdMobType.Root:
                            return "<ADMOB_ANDROID_APP_ID>";

                        case AdMobType.Banner:
                            return "<ADMOB_ANDROID_BANNER_UNIT_ID>";

                        case AdMobType.Interstitial:
                            return "<ADMOB_ANDROID_INTERSTITIAL_UNIT_ID>";

                        case AdMobType.Rewarded:
                            return "<ADMOB_ANDROID_REWARDED_UNIT_ID>";
                    }
                    break;

                case "iOS":
                    switch (type)
                    {
                        case AdMobType.Root:
                            return "<ADMOB_IOS_APP_ID>";

                        case AdMobType.Banner:
                            return "<ADMOB_IOS_BANNER_UNIT_ID>";

                        case AdMobType.Interstitial:
                            return "<ADMOB_IOS_INTERSTITIAL_UNIT_ID>";
                    }
                    break;

            }
            throw new NotSupportedException();
        }
        
        public static HashSet<string> GetDefaultLockedViewModels()
        {
            var ret = new HashSet<string>();

            foreach (var product in InAppPurchaseUnlockMapping)
            {
                foreach (var unlock in product.Value.Where(v => v.StartsWith("viewModel")))
                {
                    // Splitting with a limit of 2 keeps any later colons in the name, so
                    // "viewModel:GuideSelectionViewModel" yields "GuideSelectionViewModel", and an
                    // entry with no colon is added whole. The HashSet collapses the repeats from
                    // the eight subscriptions that share FullUnlock.
                    ret.Add(unlock.Split(new[] { ':' }, 2).Last());
                }
            }

            return ret;
        }

        public static HashSet<string> GetDefaultLockedModes()
        {
            var ret = new HashSet<string>();

            foreach (var product in InAppPurchaseUnlockMapping)
            {
                // With the current mapping this yields only "Second", taken from FullUnlock.
                foreach (var unlock in product.Value.Where(v => v.StartsWith("mode")))
                {
                    ret.Add(unlock.Split(new[] { ':' }, 2).Last());
                }
            }

            return ret;
        }

        public static HashSet<string> GetDefaultLockedGuides()
        {
            var ret = new HashSet<string>();

            foreach (var product in InAppPurchaseUnlockMapping)
            {
                // No current token starts with "guide", so this returns an empty set until a
                // product mapping adds such entries.
                foreach (var unlock in product.Value.Where(v => v.StartsWith("guide")))
                {
                    ret.Add(unlock.Split(new[] { ':' }, 2).Last());
                }
            }

            return ret;
        }
    }
}
