/*
 * Holds a store product's identifier, price data and flags. It builds its display texts by looking
 * up resource keys made from the identifier with its prefix removed.
 */
using System.ComponentModel;
using AlteTia.Core.Resources;
using AlteTia.Resources;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// Store product as the purchase pages list it; texts come from PURCHASE_{SHORTID}_NAME and
    /// _DESCRIPTION. Setting Purchased notifies Purchased and NotPurchased (woven).
    /// </summary>
    public class PurchasableProduct : INotifyPropertyChanged
    {
        public string Identifier { get; }
        /// <summary>
        /// Replace removes the prefix wherever it occurs, not only at the start. An identifier
        /// without the prefix is used whole.
        /// </summary>
        public string ShortIdentifier => Identifier.Replace(Metadata.INAPPPURCHASE_IDENTIFIER_PREFIX, string.Empty);
        /// <summary>
        /// For example, the short identifier "tip1" looks up PURCHASE_TIP1_NAME. A missing key
        /// makes ResourceManager.GetString return null, so Name is null.
        /// </summary>
        public string Name => AppResources.ResourceManager.GetString($"PURCHASE_{ShortIdentifier.ToUpper()}_NAME");
        public string Description => AppResources.ResourceManager.GetString($"PURCHASE_{ShortIdentifier.ToUpper()}_DESCRIPTION");
        public string Price { get; }
        public string CurrencyCode { get; }
        public long MicrosPrice { get; }
        public bool IsTip { get; }
        public bool IsSubscription { get; }
        /// <summary>
        /// Purchased is the only mutable state, and NotPurchased is always its inverse.
        /// </summary>
        public bool Purchased { get; set; }
        public bool NotPurchased => !Purchased;

        public event PropertyChangedEventHandler PropertyChanged;

        public PurchasableProduct(string productId, string localizedPrice, string currencyCode, long microsPrice, bool isTip, bool isSubscription)
        {
            Identifier = productId;
            Price = localizedPrice;
            CurrencyCode = currencyCode;
            MicrosPrice = microsPrice;
            IsTip = isTip;
            IsSubscription = isSubscription;
        }
    }
}
