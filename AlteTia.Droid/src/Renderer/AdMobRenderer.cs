/*
 * Renders an AdMobView as a Google AdView. It collapses the view when ads are removed, maps the
 * requested size name and width/height requests to an AdSize, and requests non-personalized ads
 * unless consent was given. LocalAdListener reports the load result back to the view.
 */
using Android.Content;
using Android.OS;
using Android.Gms.Ads;
using Google.Ads.Mediation.Admob;
using AlteTia.Core.Controls;
using System;
using Xamarin.Forms.Platform.Android;
using MvvmCross;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Resources;

[assembly: Xamarin.Forms.ExportRenderer(typeof(AdMobView), typeof(AlteTia.Droid.Renderer.AdMobRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class AdMobRenderer : ViewRenderer<AdMobView, AdView>
    {
        private readonly Context _context;

        /// <summary>
        /// AutoPackage is off so the base creates no native control; one is created in
        /// OnElementChanged instead. The ad unit id is looked up once and kept in a static field
        /// shared by all renderers.
        /// </summary>
        public AdMobRenderer(Context context) : base(context)
        {
            _context = context;
            AutoPackage = false;

            if (string.IsNullOrEmpty(_adUnitID))
                _adUnitID = Metadata.GetAdMobSecret("Android", Metadata.AdMobType.Banner);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);

            var settings = Mvx.IoCProvider.Resolve<IAppSettings>();

            // With ads removed, the element's height is set to 0 and no AdView is ever created.
            if (settings.RemoveAds)
            {
                if (e.NewElement != null)
                    e.NewElement.HeightRequest = 0d;

                // Ads are not required - could be shown but just don't
                return;
            }

            // The AdView is created only once, for the first element this renderer receives.
            if (Control == null)
            {
                var size = e.NewElement.AdSize;
                // An empty size, or any name not listed below, falls back to SmartBanner.
                if (string.IsNullOrEmpty(size))
                    size = "SmartBanner";

                AdSize adSize;
                switch (size)
                {
                    case "MediumRectangle":
                        adSize = AdSize.MediumRectangle;
                        break;
                    case "Fluid":
                        adSize = AdSize.Fluid;
                        break;
                    case "SmartBanner":
                        adSize = AdSize.SmartBanner;
                        break;
                    case "Banner":
                        adSize = AdSize.Banner;
                        break;
                    case "FullBanner":
                        adSize = AdSize.FullBanner;
                        break;
                    case "LargeBanner":
                        adSize = AdSize.LargeBanner;
                        break;
                    case "Leaderboard":
                        adSize = AdSize.Leaderboard;
                        break;
                    case "WideSkyscraper":
                        adSize = AdSize.WideSkyscraper;
                        break;
                    default:
                        adSize = AdSize.SmartBanner;
                        break;
                }

                // A width under 50 becomes FullWidth and a height under 10 becomes AutoHeight.
                // These are negative SDK constants, so they fail the > 10 checks and the preset's
                // own dimension is kept. For example, WidthRequest 320 and HeightRequest -1 give
                // AdSize(320, preset height). A height of exactly 10 also keeps the preset height.
                var width = Convert.ToInt32(e.NewElement.WidthRequest);
                var height = Convert.ToInt32(e.NewElement.HeightRequest);
                if (width < 50)
                    width = AdSize.FullWidth;

                if (height < 10)
                    height = AdSize.AutoHeight;

                if (width > 10)
                    adSize = new AdSize(width, adSize.Height);

                if (height > 10)
                    adSize = new AdSize(adSize.Width, height);

                var adView = new AdView(_context)
                {
                    AdSize = adSize,
                    AdUnitId = _adUnitID,
                    AdListener = new LocalAdListener(e.NewElement),
                };

                var builder = new AdRequest.Builder();
                // Non-personalized ads ("npa" = "1") are requested when personalization is refused
                // or the privacy settings have not been shown yet.
                if (!settings.AllowPersonalizedAds || !settings.DataPrivacySettingsShown)
                {
                    var extras = new Bundle();
                    extras.PutString("npa", "1");
                    builder.AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(AdMobAdapter)), extras);
                }

                var adRequest = builder.Build();
                adView.LoadAd(adRequest);
                // The load is started before the view is handed to Forms as the native control.
                SetNativeControl(adView);
            }
        }

        /// <summary>
        /// Static, so the id is fetched at most once per process while it is non-empty.
        /// </summary>
        private static string _adUnitID;
    }
}
