/*
 * AdMob listener that writes load results into an AdMobView's LoadingMessage. The message is
 * cleared on success and set to a localized error text on failure.
 */
using Android.Gms.Ads;

using AlteTia.Core.Controls;

using MvvmCross;
using AlteTia.Core.Services;

namespace AlteTia.Droid.Renderer
{
    public class LocalAdListener : AdListener
    {
        private readonly AdMobView _adMobView;

        public LocalAdListener(AdMobView adMobView)
        {
            _adMobView = adMobView;
        }

        /// <summary>
        /// An empty message means the ad is showing.
        /// </summary>
        public override void OnAdLoaded() => _adMobView.LoadingMessage = string.Empty;

        /// <summary>
        /// Each known AdRequest error code is mapped to its resource key. Any other code leaves the
        /// current message unchanged. The resource service is resolved on each failure.
        /// </summary>
        public override void OnAdFailedToLoad(int errorCode)
        {
            var resourceService = Mvx.IoCProvider.Resolve<IAppResourceService>();
            switch (errorCode)
            {
                case AdRequest.ErrorCodeInternalError:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeInternalError");
                    break;
                case AdRequest.ErrorCodeInvalidRequest:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeInvalidRequest");
                    break;
                case AdRequest.ErrorCodeNetworkError:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeNetworkError");
                    break;
                case AdRequest.ErrorCodeNoFill:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeNoFill");
                    break;
            }
        }
    }
}
