// Stand-in for Google Mobile Ads (Android.Gms.Ads, with its AdMob adapter), Plugin.CurrentActivity and AuditApp.Android. No ad ever loads: a banner's
// listener is told "no fill" on the main loop, an interstitial is never loaded. The rating prompt of AuditApp never shows.
using System;
using Android.App;
using Android.Content;
using Android.Headless;
using Android.OS;
using Android.Views;

namespace Android.Gms.Common
{
    // Only named by a using directive of the app.
    public sealed class GoogleApiAvailability { }
}

namespace Google.Ads.Mediation.Admob
{
    // The AdMob network adapter; a request's extras are keyed to its class.
    public sealed class AdMobAdapter : Java.Lang.Object { }
}

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        /// <summary>
        /// In this stub Initialize ignores both arguments and does nothing; the Google Mobile Ads
        /// SDK starts its ads library here.
        /// </summary>
        public static void Initialize(Context context, string applicationCode) { }
    }

    public sealed class AdSize : Java.Lang.Object
    {
        public const int FullWidth = -1, AutoHeight = -2;
        public static readonly AdSize Banner = new AdSize(320, 50), FullBanner = new AdSize(468, 60), LargeBanner = new AdSize(320, 100),
            Leaderboard = new AdSize(728, 90), MediumRectangle = new AdSize(300, 250), WideSkyscraper = new AdSize(160, 600),
            SmartBanner = new AdSize(FullWidth, AutoHeight), Fluid = new AdSize(-3, -4);

        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class AdRequest : Java.Lang.Object
    {
        public const int ErrorCodeInternalError = 0, ErrorCodeInvalidRequest = 1, ErrorCodeNetworkError = 2, ErrorCodeNoFill = 3;

        public sealed class Builder : Java.Lang.Object
        {
            /// <summary>
            /// This stub drops the adapter class and the extras bundle; the SDK's builder attaches
            /// the extras to the request that it builds.
            /// </summary>
            public Builder AddNetworkExtrasBundle(Java.Lang.Class adapterClass, Bundle networkExtras) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest adRequest)
        {
            var listener = AdListener;
            if (listener != null)
                MainLoop.Post(() => listener.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill));
        }
    }

    public sealed class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public bool IsLoading => false;
        public bool IsLoaded => false;
        public void LoadAd(AdRequest adRequest) { }
        public void Show() { }
    }
}

namespace Plugin.CurrentActivity
{
    public sealed class CrossCurrentActivity
    {
        Application _application;
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        public Activity Activity { get; set; }
        public Context AppContext => _application ?? Application.Context;
        public void Init(Application application) => _application = application;
    }
}

namespace AuditApp.Android
{
    public sealed class AndroidPlaystoreAudit
    {
        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();
        public TimeSpan TimeUntilPrompt { get; set; }
        public int UsesUntilPrompt { get; set; }
        public void Run(Activity activity) { }
    }
}
