// Stand-in for Plugin.InAppBilling: a store that answers unpaid. Every product asked for costs 0.99 EUR, nothing is
// owned unless a test adds it to TestOwned, and a purchase never goes through (null, as when the store returns nothing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Restored, PaymentPending, Pending }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception { }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
        Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();

        /// <summary>Purchases the store reports as owned; only a test adds them.</summary>
        public static readonly List<(ItemType Type, InAppBillingPurchase Purchase)> TestOwned = new List<(ItemType, InAppBillingPurchase)>();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        static List<(ItemType Type, InAppBillingPurchase Purchase)> Owned => CrossInAppBilling.TestOwned;

        /// <summary>
        /// Always succeeds; the plugin connects to the platform store and returns false on failure.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, LocalizedPrice = "0.99 €", CurrencyCode = "EUR", MicrosPrice = 990000 }).ToList().AsEnumerable());

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult(Owned.Where(o => o.Type == itemType).Select(o => o.Purchase).ToList().AsEnumerable());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null, string obfuscatedAccountId = null, string obfuscatedProfileId = null) =>
            Task.FromResult<InAppBillingPurchase>(null);

        /// <summary>
        /// Succeeds only for a token in TestOwned; the plugin asks the store.
        /// </summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) => Task.FromResult(Owned.Any(o => o.Purchase.PurchaseToken == purchaseToken));

        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken) =>
            Task.FromResult(Owned.RemoveAll(o => o.Purchase.ProductId == productId && o.Purchase.PurchaseToken == purchaseToken) > 0);

        public static class InAppBillingSecurity
        {
            /// <summary>
            /// Always false; the plugin checks the signature against the public key.
            /// </summary>
            public static bool VerifyPurchase(string publicKey, string signedData, string signature) => false;

            public static string TransformString(string key, int i) => key;
        }
    }
}
