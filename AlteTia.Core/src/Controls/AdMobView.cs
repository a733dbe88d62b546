/*
 * Builds a view that reserves height for a banner ad unless the app settings say ads are removed,
 * and collapses itself when an app event reports that ads were removed. The height is set once in
 * the constructor from the settings, and afterwards only the messenger handler changes it. That
 * handler stays registered until Dispose or the finalizer unsubscribes its token. The two string
 * properties raise property-changed notifications so that bindings see new values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using Xamarin.Forms;
using MvvmCross.Plugin.Messenger;

namespace AlteTia.Core.Controls
{
    public class AdMobView : ContentView, IDisposable
    {
        private readonly IMvxMessenger _messenger;
        private readonly MvxSubscriptionToken _subscriptionToken;

        private string _adSize;

        public string AdSize
        {
            get => _adSize;
            set
            {
                // Ordinal comparison means only a real change raises PropertyChanged; assigning
                // the same string again does nothing.
                if (string.Equals(_adSize, value, StringComparison.Ordinal))
                {
                    return;
                }

                _adSize = value;
                OnPropertyChanged(nameof(AdSize));
            }
        }

        /// <summary>
        /// Starts with the localized loading text, so bindings see it before anything assigns the
        /// property.
        /// </summary>
        private string _loadingMessage = AppResources.LoadingAds_Text;

        [SuppressMessage("ReSharper", "ConvertToAutoPropertyWhenPossible")]
        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                if (string.Equals(_loadingMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        public AdMobView()
        {
            IAppSettings appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();

            if (!appSettings.RemoveAds)
            {
                // Phones reserve 60 units and every other idiom reserves 90.
                HeightRequest = Device.Idiom == TargetIdiom.Phone ? 60 : 90;
            }
            else
            {
                HeightRequest = 0;
            }

            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // The handler re-reads RemoveAds instead of trusting the event, and it only ever
            // shrinks the view to 0; nothing here restores the height. MvxReference.Strong makes
            // the messenger keep the handler, and with it this view and appSettings, until the
            // token is unsubscribed.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds)
                {
                    if (appSettings.RemoveAds)
                    {
                        HeightRequest = 0;
                        // Re-runs layout so the collapsed height is applied.
                        ForceLayout();
                    }
                }
            }, MvxReference.Strong);
        }
        
        ~AdMobView()
        {
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
            }
        }
        
        public void Dispose()
        {
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
            }
        }
    }
}
