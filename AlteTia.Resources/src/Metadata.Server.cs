/*
 * Holds server endpoints, in-app purchase product identifiers and verification strings. The URL
 * properties pass their templates through ServerUrl, which can send every request to another host
 * through the ALTETIA_SERVER environment variable while keeping the path and query. Because the
 * properties call ServerUrl on each get, a change to that variable takes effect on the next
 * access.
 */
namespace AlteTia.Resources
{
    internal static partial class Metadata
    {
        /// <summary>
        /// Returns a new array on every get, so a caller that alters it does not affect later
        /// reads.
        /// </summary>
        public static string[] DownloadUrls { get { return new[]
        {
            ServerUrl("https://downloads.example/{0}"),
        }; } }

        /// <summary>
        /// {0} is the game ID and {1} the category key.
        /// </summary>
        public static string SpeedrunEntriesUrl { get { return ServerUrl("https://backend.example/apps/api/v1/GetSpeedrunEntries?game={0}&category={1}"); } }

        /// <summary>
        /// When the environment variable ALTETIA_SERVER is set, the scheme and host of url are
        /// replaced by its value and the path is kept; otherwise url is returned unchanged.
        /// </summary>
        internal static string ServerUrl(string url)
        {
            var server = System.Environment.GetEnvironmentVariable("ALTETIA_SERVER");
            if (string.IsNullOrEmpty(server))
                return url;
            return server.TrimEnd('/') + url.Substring(url.IndexOf('/', url.IndexOf("://", System.StringComparison.Ordinal) + 3));
        }

        /// <summary>
        /// Shared prefix of the product identifiers; Metadata.cs builds the remove-ads identifier
        /// from it, while the identifiers here spell it out in full.
        /// </summary>
        public const string INAPPPURCHASE_IDENTIFIER_PREFIX = "com.zalvavex.altetia.";
        public static string Identifier { get { return "AlteTia.identifier"; } }
        private const string INAPPPURCHASE_TIP_TINY_IDENTIFIER =
            "com.zalvavex.altetia.tiptiny";
        private const string INAPPPURCHASE_TIP_SMALL_IDENTIFIER =
            "com.zalvavex.altetia.tipsmall";
        private const string INAPPPURCHASE_TIP_BIG_IDENTIFIER =
            "com.zalvavex.altetia.tipbig";
        private const string INAPPPURCHASE_TIP_GLORIOUS_IDENTIFIER =
            "com.zalvavex.altetia.tipglorious";
        
        /// <summary>
        /// The global unlock-all subscriptions are public, while the plain unlock-all subscriptions
        /// and the tips are private and reach callers only through the identifier arrays in
        /// Metadata.cs.
        /// </summary>
        public const string INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_MONTHLY_IDENTIFIER =
            "com.zalvavex.altetia.suballfullunlock.monthly";
        public const string INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_QUARTERLY_IDENTIFIER =
            "com.zalvavex.altetia.suballfullunlock.quarterly";
        public const string INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_HALFYEARLY_IDENTIFIER =
            "com.zalvavex.altetia.suballfullunlock.halfyearly";
        public const string INAPPPURCHASE_SUB_GLOABL_UNLOCKALL_YEARLY_IDENTIFIER =
            "com.zalvavex.altetia.suballfullunlock.yearly";

        private const string INAPPPURCHASE_SUB_UNLOCKALL_MONTHLY_IDENTIFIER =
            "com.zalvavex.altetia.subfullunlock.monthly";
        
        private const string INAPPPURCHASE_SUB_UNLOCKALL_QUARTERLY_IDENTIFIER =
            "com.zalvavex.altetia.subfullunlock.quarterly";
        
        private const string INAPPPURCHASE_SUB_UNLOCKALL_HALFYEARLY_IDENTIFIER =
            "com.zalvavex.altetia.subfullunlock.halfyearly";
        
        private const string INAPPPURCHASE_SUB_UNLOCKALL_YEARLY_IDENTIFIER =
            "com.zalvavex.altetia.subfullunlock.yearly";

        public static string ShareAppUrlTemplate { get { return "https://apps.example/altetia/?id={0}"; } }

        /// <summary>
        /// Builds a new array of the three strings on each access.
        /// </summary>
        public static string[] InAppPurchaseVerify
        {
            get
            {
                return new[]
                    {
                        "LHHCHk@OCfjpijhF8v1C@PDG@@NB@P9@LHHCBfJB@PD@j66KDoqlpgGB.J9Q{B7LlGR8Jo7f*Gq956CNWkekXIwrM{vnY03ulc34U{ux18x7xmMxpk.CfE8dHWJ[TE8rPJ9",
                        "AOsrH{qp;zEtRgIMVeUK4ZI5VhpOl:rg`UTI[0dViTqm5KKIKhHJnGo@6xWjkmJa[[3SNdsD;aefNhW0Upvxn[ID@nQXD;Zlq-O7{1L)`GHjPhI3W--eaweNn6oDtxKtZLK",
                        "kfjN3[`D4F`jymS{P4HPzORzv(wRD`Zs`,kI;hPzeS:kkY{kGmIJ7FyVFVDeRVkJPP3wVMmmA2h:n[aap1zzTg6ImrIZqfIIPOsltOA1n@qeIOT5nFtguTp71OLtJGBRBA"
                    };
            }
        }
    }
}
