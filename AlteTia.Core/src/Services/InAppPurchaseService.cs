/*
 * Wraps the in-app billing plugin to list store products, buy them, restore earlier purchases and
 * finish purchases left pending, turning each finished product into stored unlocks. Each public
 * store operation checks the version service, connects to the store and disconnects in a finally
 * block. Outcomes reach the UI as InAppPurchaseResponse messages on the messenger rather than as
 * return values. Product kinds come from the Metadata identifier lists, pending purchases are kept
 * in the settings' OpenPurchases set, and MarkProductAsPurchased is the only method here that
 * writes unlocks and ad removal to settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.Services
{
	public class InAppPurchaseService : IInAppPurchaseService
	{
		readonly IAppSettings _settings;
		readonly IMvxMessenger _messenger;
		readonly IInAppBillingVerifyPurchaseEx _verifyPurchase;
		readonly DependencyServices.IVersionService _versionService;

		private ( string message, DateTime time ) _lastMessageAndTime;

		public InAppPurchaseService( IAppSettings settings, IMvxMessenger messenger, IInAppBillingVerifyPurchaseEx verifyPurchase, DependencyServices.IVersionService versionService )
		{
			_settings = settings;
			_messenger = messenger;
			_verifyPurchase = verifyPurchase;
			_versionService = versionService;
		}

		#region Purchasing

		public async Task<IEnumerable<PurchasableProduct>> GetAllAvailableProductsAsync()
		{
			// Returns an empty sequence when purchases are unavailable, but null on a failed
			// connection or a billing exception, so callers must handle both results.
			if ( !_versionService.CanUseInAppPurchases() ) return Enumerable.Empty<PurchasableProduct>();
			try
			{
				bool connected = await InAppBillingPlatformWrapper.Implementation.ConnectAsync( true );
				if ( !connected ) 
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorConnectingStore ) );
					return null;
				}

				var purchases = new List<InAppBillingProduct>();
				// The store query takes one item type per call, so non-subscription ids are
				// queried as InAppPurchase and subscription ids as Subscription; the Any checks
				// skip a call with an empty id list.
				var inAppProducts = Metadata.InAppPurchaseAllProductIdentifiers.Except( Metadata.InAppPurchaseSubscriptionProductIdentifiers ).ToArray();
				var subscriptionProducts = Metadata.InAppPurchaseSubscriptionProductIdentifiers;
				if ( inAppProducts.Any() ) purchases.AddRange( await InAppBillingPlatformWrapper.Implementation.GetProductInfoAsync( ItemType.InAppPurchase, inAppProducts ) );
				if ( subscriptionProducts.Any() ) purchases.AddRange( await InAppBillingPlatformWrapper.Implementation.GetProductInfoAsync( ItemType.Subscription, Metadata.InAppPurchaseSubscriptionProductIdentifiers ) );
				// The projection is deferred and runs after the finally block has disconnected,
				// but it only reads the list already fetched and the Metadata lists; a product is
				// flagged as tip or subscription by membership in those lists.
				return purchases.Select( p => new PurchasableProduct( p.ProductId, p.LocalizedPrice, p.CurrencyCode, p.MicrosPrice, Metadata.InAppPurchaseTipProductIdentifiers.Contains( p.ProductId ), Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains( p.ProductId ) ) );
			}
			catch ( InAppBillingPurchaseException ex )
			{
				_messenger.Publish( new InAppPurchaseResponse( this, false, ex.Message ) );
				return null;
			}
			finally
			{
				// Runs on every path, including the early return after a failed connection.
				await InAppBillingPlatformWrapper.Implementation.DisconnectAsync();
			}
		}

		public async Task PurchaseAsync( string identifier )
		{
			if ( !_versionService.CanUseInAppPurchases() ) return;
			// Consumables go through the consume path; every other identifier, unlocks and
			// subscriptions alike, goes through the acknowledge path.
			if ( Metadata.InAppPurchaseConsumableProductIdentifiers.Contains( identifier ) )
			{
				await PurchaseConsumableAsync( identifier );
			}
			else
			{
				await PurchaseDefaultAsync( identifier );
			}
		}

		private async Task PurchaseDefaultAsync( string identifier )
		{
			try
			{
				Analytics.TrackEvent( "Purchase unlock started", new Dictionary<string, string> { { "identifier", identifier } } );
				bool connected = await InAppBillingPlatformWrapper.Implementation.ConnectAsync( true );
				if ( !connected ) 
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorConnectingStore ) );
					return;
				}

				// The item type is chosen by membership in the subscription list, and the same
				// type is reused for the fallback lookup below.
				var itemType = Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains( identifier ) ? ItemType.Subscription : ItemType.InAppPurchase;
				var purchase = await InAppBillingPlatformWrapper.Implementation.PurchaseAsync( identifier, itemType, _verifyPurchase );
				if ( purchase == null )
				{
					// When PurchaseAsync returns null, this waits a random 500 to 1999 ms (Next
					// excludes its upper bound) and then looks for an owned purchase of the same
					// type with this identifier; only if that also finds nothing is an error
					// published.
					await Task.Delay( new Random().Next( 500, 2000 ) );
					var purchases = await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( itemType );
					purchase = purchases?.FirstOrDefault( p => p.ProductId == identifier );
					if ( purchase == null )
					{
						_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchasingProduct ) );
						return;
					}
				}

				// A pending purchase is remembered in OpenPurchases so a later restore or
				// acknowledge run can finish it; settings are written back only when Add returns
				// true, that is, when the id was not already stored.
				if ( purchase.State == PurchaseState.PaymentPending || purchase.State == PurchaseState.Pending )
				{
					var openPurchases = _settings.OpenPurchases;
					if ( openPurchases.Add( identifier ) ) _settings.OpenPurchases = openPurchases;
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPaymentPending ) );
					return;
				}

				// Outside iOS the purchase is acknowledged by its token before any unlock is
				// granted; a failed acknowledgement stops here without marking the product.
				if ( Device.RuntimePlatform != Device.iOS )
				{
					bool success = await InAppBillingPlatformWrapper.Implementation.AcknowledgePurchaseAsync( purchase.PurchaseToken );
					if ( !success )
					{
						_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchasingProduct ) );
						return;
					}
				}

				// Only Purchased or Restored states grant unlocks; any other state ends in an
				// error message.
				if ( purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored )
				{
					bool success = await MarkProductAsPurchased( identifier );
					// The success message depends on MarkProductAsPurchased returning true, which
					// for an identifier absent from the unlock mapping means it must be a tip id.
					_messenger.Publish( success ? new InAppPurchaseResponse( this, true, AppResources.InAppPurchase_PurchaseSuccessful ) : new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchaseActivation ) );
					Analytics.TrackEvent( "Purchase unlock finished", new Dictionary<string, string> { { "identifier", identifier }, { "success", success.ToString() } } );
				}
				else
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchasingProduct ) );
				}
			}
			catch ( InAppBillingPurchaseException ex )
			{
				_messenger.Publish( new InAppPurchaseResponse( this, false, ex.Message ) );
				Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
			}
			catch ( Exception ex )
			{
				// Non-billing exceptions are reported with the app version and rethrown; the
				// finally block still disconnects first.
				Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
				throw;
			}
			finally
			{
				await InAppBillingPlatformWrapper.Implementation.DisconnectAsync();
			}
		}

		private async Task PurchaseConsumableAsync( string identifier )
		{
			try
			{
				Analytics.TrackEvent( "Purchase tip started", new Dictionary<string, string> { { "identifier", identifier } } );
				bool connected = await InAppBillingPlatformWrapper.Implementation.ConnectAsync( true );
				if ( !connected ) 
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorConnectingStore ) );
					return;
				}

				var purchase = await InAppBillingPlatformWrapper.Implementation.PurchaseAsync( identifier, ItemType.InAppPurchase, _verifyPurchase );
				// Unlike the default path, a null result is reported at once with no delayed
				// lookup of owned purchases.
				if ( purchase == null )
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchasingProduct ) );
					return;
				}

				if ( purchase.State == PurchaseState.PaymentPending || purchase.State == PurchaseState.Pending )
				{
					var openPurchases = _settings.OpenPurchases;
					if ( openPurchases.Add( identifier ) ) _settings.OpenPurchases = openPurchases;
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPaymentPending ) );
					return;
				}

				if ( Device.RuntimePlatform != Device.iOS )
				{
					// Outside iOS a consumable is consumed by product id and token, which lets it
					// be bought again; failure is reported as an activation error.
					bool success = await InAppBillingPlatformWrapper.Implementation.ConsumePurchaseAsync( purchase.ProductId, purchase.PurchaseToken );
					if ( !success )
					{
						_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchaseActivation ) );
						return;
					}
				}

				if ( purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored )
				{
					// The bool returned here is not checked, so success is published for every
					// Purchased or Restored consumable.
					await MarkProductAsPurchased( identifier );
				}
				else
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorPurchasingProduct ) );
					return;
				}

				_messenger.Publish( new InAppPurchaseResponse( this, true, AppResources.InAppPurchase_PurchaseSuccessful ) );
				Analytics.TrackEvent( "Purchase tip finished", new Dictionary<string, string> { { "identifier", identifier } } );
			}
			catch ( InAppBillingPurchaseException ex )
			{
				_messenger.Publish( new InAppPurchaseResponse( this, false, ex.Message ) );
				Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
			}
			catch ( Exception ex )
			{
				Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
				throw;
			}
			finally
			{
				await InAppBillingPlatformWrapper.Implementation.DisconnectAsync();
			}
		}

		#endregion


		#region Restore

		/// <summary>
		/// When silent is true, success messages are suppressed, but error messages are still
		/// published.
		/// </summary>
		public async Task RestoreUnlockAsync( bool silent )
		{
			try
			{
				if ( !_versionService.CanUseInAppPurchases() ) return;
				Analytics.TrackEvent( "Restore unlock purchases" );
				bool connected = await InAppBillingPlatformWrapper.Implementation.ConnectAsync( true );
				if ( !connected ) 
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorConnectingStore ) );
					return;
				}

				// Owned InAppPurchase and Subscription purchases are combined; if the first query
				// returns null, the null-conditional skips the Concat and the ?? falls back to the
				// subscription list alone, so 0 unlocks and 2 subscriptions still give an array of
				// 2.
				var purchases = (await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( ItemType.InAppPurchase ))?.Concat( await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( ItemType.Subscription ) )?.ToArray() ?? (await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( ItemType.Subscription ))?.ToArray();
				bool status = false;
				// The cross-app unlock restore runs inside a try that swallows every exception, so
				// its failure never stops the store restore; a true result counts toward status.
				try
				{
					if ( await _verifyPurchase.RestoreCrossAppUnlocks( true ) )
					{
						status = true;
						if ( purchases == null || !purchases.Any() )
						{
							// With no store purchases, a non-silent success is published here, and
							// the empty check below still runs afterwards.
							if ( !silent ) _messenger.Publish( new InAppPurchaseResponse( this, true, AppResources.InAppPurchase_RestoreSuccessful ) );
						}
					}
				}
				catch { }

				// No store purchases ends the restore with an error message, even in silent mode.
				if ( purchases == null || !purchases.Any() )
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorRestoringProducts ) );
					return;
				}

				// Purchases left pending earlier are acknowledged or consumed first; any that get
				// marked count toward status.
				var openPurchases = _settings.OpenPurchases;
				if ( openPurchases.Any() )
				{
					bool openPurchasesStatus = await AcknowledgeConsumeOpenPurchases( purchases, openPurchases );
					if ( openPurchasesStatus ) status = true;
				}

				// Every owned purchase in Purchased or Restored state is applied again; one
				// successful mark is enough to set status.
				foreach ( var purchase in purchases.Where( p => p.State == PurchaseState.Purchased || p.State == PurchaseState.Restored ) )
				{
					bool success = await MarkProductAsPurchased( purchase.ProductId );
					if ( success ) status = true;
				}
				// A silent restore that succeeded publishes nothing, while a failed one always
				// publishes the activation error.
				if ( !silent || !status ) _messenger.Publish( status ? new InAppPurchaseResponse( this, true, AppResources.InAppPurchase_RestoreSuccessful ) : new InAppPurchaseResponse( this, false, AppResources.InAppPurchase_ErrorRestoreActivation ) );
			}
			catch ( InAppBillingPurchaseException ex )
			{
				_messenger.Publish( new InAppPurchaseResponse( this, false, ex.Message ) );
				Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
			}
			catch ( Exception ex )
			{
				Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
				throw;
			}
			finally
			{
				await InAppBillingPlatformWrapper.Implementation.DisconnectAsync();
			}
		}

		/// <summary>
		/// The try, connect and disconnect all sit inside the Any check, so with no open purchases
		/// no store connection is made; a failed connection returns quietly.
		/// </summary>
		public async Task AcknowledgeConsumeOpenPurchases()
		{
			var openPurchases = _settings.OpenPurchases;
			if ( openPurchases.Any() )
			{
				try
				{
					if ( !_versionService.CanUseInAppPurchases() ) return;

					Analytics.TrackEvent( "Acknowledge / consume purchases" );
					bool connected = await InAppBillingPlatformWrapper.Implementation.ConnectAsync( true );
					if ( !connected ) return;

					var purchases = (await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( ItemType.InAppPurchase ))?.Concat( await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( ItemType.Subscription ) )?.ToArray() ?? (await InAppBillingPlatformWrapper.Implementation.GetPurchasesAsync( ItemType.Subscription ))?.ToArray();
					if ( purchases != null && purchases.Any() ) await AcknowledgeConsumeOpenPurchases( purchases, openPurchases );
				}
				catch ( InAppBillingPurchaseException ex )
				{
					_messenger.Publish( new InAppPurchaseResponse( this, false, ex.Message ) );
					Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
				}
				catch ( Exception ex )
				{
					Crashes.TrackError( ex, new Dictionary<string, string>( ) { { "version", _versionService.GetAppVersion() } } );
					throw;
				}
				finally
				{
					await InAppBillingPlatformWrapper.Implementation.DisconnectAsync();
				}
			}
		}

		#endregion

		/// <summary>
		/// unlock false clears RemoveAds, but mapped unlock names are only ever added;
		/// invokePurchaseDone controls whether the verifier's PurchaseDone callback runs.
		/// </summary>
		public async Task<bool> MarkProductAsPurchased( string identifier, bool unlock = true, bool invokePurchaseDone = true )
		{
			var unlockMapping = Metadata.InAppPurchaseUnlockMapping;
			// For a mapped identifier, status is true when its mapping has at least one name; for
			// example, a mapping of special:RemoveAds and X sets RemoveAds, raises the RemoveAds
			// event and adds X to the unlock set.
			if ( unlockMapping.ContainsKey( identifier ) )
			{
				var unlocks = _settings.PurchasedUnlocks;
				bool changed = false;
				bool status = false;
				foreach ( var unlockName in unlockMapping[ identifier ] )
				{
					if ( unlockName == "special:RemoveAds" )
					{
						_settings.RemoveAds = unlock;
						_messenger.Publish( new AppEvent( this, AppEvent.OccuredEvent.RemoveAds ) );
						status = true;
					}
					else
					{
						if ( unlocks.Add( unlockName ) ) changed = true;
						status = true;
					}
				}
				// Settings are saved and UnlocksChanged is published only when a new name was
				// added; IsAboUnlock is then set from whether this identifier is a subscription.
				if ( changed )
				{
					_settings.PurchasedUnlocks = unlocks;
					_settings.IsAboUnlock = Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains( identifier );
					_messenger.Publish( new AppEvent( this, AppEvent.OccuredEvent.UnlocksChanged ) );
				}
				if(invokePurchaseDone) await _verifyPurchase.PurchaseDone( identifier, unlock ).ConfigureAwait( false );
				return status;
			}
			else
			{
				if(invokePurchaseDone) await _verifyPurchase.PurchaseDone( identifier, unlock ).ConfigureAwait( false );
				// An identifier with no mapping counts as success only when it is a tip id.
				return Metadata.InAppPurchaseTipProductIdentifiers.Contains( identifier );
			}
		}

		/// <summary>
		/// Mutates the given set. Only purchases whose id is open and whose state is Purchased or
		/// Restored are handled; on iOS no store call is made and each counts as success. Returns
		/// true if any product was then marked successfully.
		/// </summary>
		private async Task<bool> AcknowledgeConsumeOpenPurchases( InAppBillingPurchase[] purchases, HashSet<string> openPurchases )
		{
			bool state = false;
			foreach ( var purchase in purchases.Where( p => openPurchases.Contains( p.ProductId ) ) )
			{
				if ( purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored )
				{
					bool success = false;
					if ( Metadata.InAppPurchaseConsumableProductIdentifiers.Contains( purchase.ProductId ) )
					{
						if ( Device.RuntimePlatform != Device.iOS )
						{
							if ( await InAppBillingPlatformWrapper.Implementation.ConsumePurchaseAsync( purchase.ProductId, purchase.PurchaseToken ) ) success = true;
						}
						else success = true;
					}
					else
					{
						if ( Device.RuntimePlatform != Device.iOS )
						{
							if ( await InAppBillingPlatformWrapper.Implementation.AcknowledgePurchaseAsync( purchase.PurchaseToken ) ) success = true;
						}
						else success = true;
					}

					if ( success )
					{
						// The id is removed from the open set before marking, so a failed mark
						// still leaves it closed.
						openPurchases.Remove( purchase.ProductId );
						bool successMark = await MarkProductAsPurchased( purchase.ProductId );
						if ( successMark ) state = true;
					}
				}
			}
			// The set is written back even when nothing changed; ids still pending or whose store
			// call failed stay stored for a later run.
			_settings.OpenPurchases = openPurchases;
			return state;
		}
	}
}
