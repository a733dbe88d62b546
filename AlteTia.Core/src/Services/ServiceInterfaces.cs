using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Xamarin.Forms;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Services
{
    /// <summary>
    /// Safe area margins of the device screen (notches, navigation bar).
    /// </summary>
    public interface IDeviceInfoService
    {
        event EventHandler DeviceMarginsChanged;
        Thickness GetDeviceMargins();
    }

    public interface IAppResourceService
    {
        string GetString(string key);
    }

    public interface IInAppPurchaseService
    {
        Task<IEnumerable<PurchasableProduct>> GetAllAvailableProductsAsync();
        Task PurchaseAsync(string identifier);
        /// <summary>
        /// A silent restore reports only failure; without an argument the restore is the user's.
        /// </summary>
        Task RestoreUnlockAsync(bool silent = false);
        Task AcknowledgeConsumeOpenPurchases();
    }

    public interface IInAppBillingVerifyPurchaseEx : IInAppBillingVerifyPurchase
    {
        Task PurchaseDone(string identifier, bool unlock);
        Task<bool> RestoreCrossAppUnlocks(bool callFromRestore = false);
        Task<bool> VerifyPurchase(string bundleId, string signedData, string signature, string productId, string transactionId, bool skipNewValidationFlag = false);
    }

    /// <summary>
    /// The store the purchase service talks to.
    /// </summary>
    public static class InAppBillingPlatformWrapper
    {
        public static IInAppBilling Implementation => CrossInAppBilling.Current;
    }
}
