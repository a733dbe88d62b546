/*
 * Ties product identifiers to the feature tokens they unlock, and lists which themes and icons are
 * free or carry an unlock requirement. Tokens have the form "type:name", for example
 * "viewModel:TipsAndTricksViewModel", and the GetDefaultLocked methods read them back by prefix
 * from InAppPurchaseUnlockMapping. All eight subscription products map to the single FullUnlock
 * array, remove ads maps to its own token, and tips map to nothing.
 */
using System.Collections.Generic;

namespace AlteTia.Resources
{
    internal static partial class Metadata
    {
        /// <summary>
        /// Resolves to "com.zalvavex.altetia.removeads"; being const, it is computed at compile
        /// time from the prefix declared in Metadata.Server.cs.
        /// </summary>
        public const string INAPPPURCHASE_REMOVE_ADS_IDENTIFIER = INAPPPURCHASE_IDENTIFIER_PREFIX + "removeads";

        public const bool MAP_ENABLED = false;

        public const string INAPPPURCHASE_REMOVEADS_TOKEN = "special:RemoveAds";
        /// <summary>
        /// Neither of these tokens starts with "viewModel", "mode" or "guide", so the
        /// GetDefaultLocked methods never pick them up.
        /// </summary>
        public const string INAPPPURCHASE_UNLOCKALL_TOKEN = "unlock:all";

        /// <summary>
        /// The consumable and tip lists hold the same four tip identifiers in the same order.
        /// </summary>
        public static readonly string[] InAppPurchaseConsumableProductIdentifiers = new[]
        {
            INAPPPURCHASE_TIP_GLORIOUS_IDENTIFIER,
            INAPPPURCHASE_TIP_BIG_IDENTIFIER,
            INAPPPURCHASE_TIP_SMALL_IDENTIFIER,
            INAPPPURCHASE_TIP_TINY_IDENTIFIER,
        };

        public static readonly string[] InAppPurchaseSubscriptionProductIdentifiers = new[]
        {
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_MONTHLY_IDENTIFIER,
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_QUARTERLY_IDENTIFIER,
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_HALFYEARLY_IDENTIFIER,
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_YEARLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_MONTHLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_QUARTERLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_HALFYEARLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_YEARLY_IDENTIFIER,
        };

        public static readonly string[] InAppPurchaseTipProductIdentifiers = new[]
        {
            INAPPPURCHASE_TIP_GLORIOUS_IDENTIFIER,
            INAPPPURCHASE_TIP_BIG_IDENTIFIER,
            INAPPPURCHASE_TIP_SMALL_IDENTIFIER,
            INAPPPURCHASE_TIP_TINY_IDENTIFIER,
        };

        /// <summary>
        /// Unlike the lists above, this field is not readonly; it holds the eight subscriptions,
        /// remove ads and the four tips, thirteen entries in all.
        /// </summary>
        public static string[] InAppPurchaseAllProductIdentifiers = new[]
        {
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_MONTHLY_IDENTIFIER,
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_QUARTERLY_IDENTIFIER,
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_HALFYEARLY_IDENTIFIER,
            INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_YEARLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_MONTHLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_QUARTERLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_HALFYEARLY_IDENTIFIER,
            INAPPPURCHASE_SUB_UNLOCKALL_YEARLY_IDENTIFIER,
            INAPPPURCHASE_REMOVE_ADS_IDENTIFIER,
            INAPPPURCHASE_TIP_GLORIOUS_IDENTIFIER,
            INAPPPURCHASE_TIP_BIG_IDENTIFIER,
            INAPPPURCHASE_TIP_SMALL_IDENTIFIER,
            INAPPPURCHASE_TIP_TINY_IDENTIFIER,
        };

        /// <summary>
        /// Sorts the eight subscriptions under two group identifiers, four billing periods each;
        /// the group keys appear nowhere else in these files.
        /// </summary>
        public static Dictionary<string, string[]> SubscriptionGrouping = new Dictionary<string, string[]>
        {
            {
                "com.zalvavex.altetia.subglobalunlockall", new[]
                {
                    INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_MONTHLY_IDENTIFIER,
                    INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_QUARTERLY_IDENTIFIER,
                    INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_HALFYEARLY_IDENTIFIER,
                    INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_YEARLY_IDENTIFIER
                }
            },
            {
                "com.zalvavex.altetia.subunlockall", new[]
                {
                    INAPPPURCHASE_SUB_UNLOCKALL_MONTHLY_IDENTIFIER,
                    INAPPPURCHASE_SUB_UNLOCKALL_QUARTERLY_IDENTIFIER,
                    INAPPPURCHASE_SUB_UNLOCKALL_HALFYEARLY_IDENTIFIER,
                    INAPPPURCHASE_SUB_UNLOCKALL_YEARLY_IDENTIFIER
                }
            },
        };

        /// <summary>
        /// Must stay above InAppPurchaseUnlockMapping, because static initializers in one file run
        /// in textual order and a lower position would store null for all eight subscriptions. Its
        /// entries are both AffiliateUnlockMapping levels combined plus the unlock-all token.
        /// </summary>
        private static readonly string[] FullUnlock = new[]
        {
            INAPPPURCHASE_UNLOCKALL_TOKEN,
            "mode:Second",
            "viewModel:GuideSelectionViewModel",
            "viewModel:TipsAndTricksViewModel",

            INAPPPURCHASE_REMOVEADS_TOKEN,
        };

        /// <summary>
        /// Every subscription shares the one FullUnlock instance, so changing an element of one
        /// entry's array changes them all. Tip products have no key, so a lookup for them finds
        /// nothing.
        /// </summary>
        public static Dictionary<string, string[]> InAppPurchaseUnlockMapping = new Dictionary<string, string[]>
        {
            { INAPPPURCHASE_REMOVE_ADS_IDENTIFIER, new[] { INAPPPURCHASE_REMOVEADS_TOKEN } },
            {
                INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_MONTHLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_QUARTERLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_HALFYEARLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_YEARLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_UNLOCKALL_MONTHLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_UNLOCKALL_QUARTERLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_UNLOCKALL_HALFYEARLY_IDENTIFIER, FullUnlock
            },
            {
                INAPPPURCHASE_SUB_UNLOCKALL_YEARLY_IDENTIFIER, FullUnlock
            },
        };

        /// <summary>
        /// Created empty.
        /// </summary>
        public static Dictionary<string, string> InAppPurchaseReverseUnlockMapping = new Dictionary<string, string>();

        // Types:
        // viewModel: a ViewModel is locked/unlocked
        public static Dictionary<int, string[]> AffiliateUnlockMapping = new Dictionary<int, string[]>
        {
            {
                10, new[]
                {
                    "mode:Second",
                    "viewModel:GuideSelectionViewModel",
                    "viewModel:TipsAndTricksViewModel",
                }
            },
            {
                20, new[]
                {
                    INAPPPURCHASE_REMOVEADS_TOKEN,
                }
            },
        };

        /// <summary>
        /// Default appears in none of the theme collections here, and neither do Rathalos, Tigrex
        /// and Nargacuga, since both requirement dictionaries are empty.
        /// </summary>
        public static Theme[] AlternativeAppThemesFree = new Theme[]
        {
            Theme.Dark,
            Theme.Light,
        };

        public static Dictionary<Theme, int> AlternativeAppThemesWithUnlockRequirement = new Dictionary<Theme, int>
        {

        };

        public static Dictionary<Theme, string> AlternativeAppThemesWithSpecificUnlockRequirement = new Dictionary<Theme, string>
        {
            
        };

        public static string[] AlternativeAppIconsFree = new string[]
        {

        };

        /// <summary>
        /// Maps icon names to integer requirements: "Icon_Triforce" and "Icon_Link" have 1 and
        /// "Icon_Ganon" has 3, while the free list and the specific-requirement dictionary are
        /// empty.
        /// </summary>
        public static Dictionary<string, int> AlternativeAppIconsWithUnlockRequirement = new Dictionary<string, int>
        {
            { "Icon_Triforce", 1 },
            { "Icon_Link", 1 },
            { "Icon_Ganon", 3 },
        };

        public static Dictionary<string, string> AlternativeAppIconsWithSpecificUnlockRequirement = new Dictionary<string, string>
        {

        };
    }
}
