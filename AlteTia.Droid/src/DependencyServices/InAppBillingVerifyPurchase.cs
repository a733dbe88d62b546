/*
 * Verifies Google Play purchases for the billing plugin by saving the receipt into settings,
 * asking the backend to validate it, and then checking the signature locally. The server's status
 * code picks the path: success clears the RequiresNewPurchaseValidation flag, four rejection codes
 * go through RespondWithInvalidResponse, and other codes or network failures set the flag and
 * still fall back to the local signature check. That flag is shared settings state read across
 * calls: a rejection while it is already set returns false, otherwise the flag is set and the
 * local check decides. PurchaseDone and RestoreCrossAppUnlocks do no work.
 */
using System;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using AlteTia.Core;
using AlteTia.Core.Helpers;
using AlteTia.Core.Services;
using System.Net.Http.Headers;
using AlteTia.Resources;
using AlteTia.Core.Model.Settings;

namespace AlteTia.Droid.DependencyServices
{
    public class InAppBillingVerifyPurchase : IInAppBillingVerifyPurchaseEx
    {
        /// <summary>
        /// Completes at once with nothing recorded.
        /// </summary>
        public System.Threading.Tasks.Task PurchaseDone(string identifier, bool unlock)
        {
            return System.Threading.Tasks.Task.FromResult(false);
        }

        /// <summary>
        /// Always reports false; no cross-app unlocks are restored here.
        /// </summary>
        public System.Threading.Tasks.Task<bool> RestoreCrossAppUnlocks(bool callFromRestore = false)
        {
            return System.Threading.Tasks.Task.FromResult(false);
        }

        /// <summary>
        /// Uses this app's package name as the bundle ID.
        /// </summary>
        public System.Threading.Tasks.Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            return VerifyPurchase(Android.App.Application.Context.PackageName, signedData, signature, productId, transactionId);
        }

        /// <summary>
        /// skipNewValidationFlag makes an unexpected status return false at once and stops network
        /// failures from setting RequiresNewPurchaseValidation.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> VerifyPurchase(string bundleId, string signedData, string signature, string productId, string transactionId, bool skipNewValidationFlag = false)
        {
            var appSettings = MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>();
            try
            {
                string bundleIdToSend = bundleId;
                // The receipt is recorded under productId, replacing any earlier one, and the
                // dictionary is assigned back to UnlockVerifyData so the settings receive the
                // change.
                var unlockDict = appSettings.UnlockVerifyData;
                unlockDict[productId] = new JObject
                {
                    new JProperty("bundleId", bundleId),
                    new JProperty("signedData", signedData),
                    new JProperty("signature", signature),
                    new JProperty("productId", productId),
                    new JProperty("transactionId", transactionId)
                }.ToString();

                appSettings.UnlockVerifyData = unlockDict;

                using (var client = new HttpClient())
                {
                    string developerPayload = String.Empty;
                    string token = String.Empty;

                    // The receipt is parsed as JSON and developerPayload and purchaseToken are
                    // taken when present; a malformed receipt is only reported to App Center, and
                    // both fields are then sent as empty strings.
                    if (!string.IsNullOrEmpty(signedData))
                    {
                        try
                        {
                            var receiptJson = JObject.Parse(signedData);

                            if (receiptJson.ContainsKey("developerPayload"))
                                developerPayload = receiptJson["developerPayload"].ToString();

                            if (receiptJson.ContainsKey("purchaseToken"))
                                token = receiptJson["purchaseToken"].ToString();
                        }
                        catch (JsonReaderException ex)
                        {
                            Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "signedData", signedData } });
                        }
                    }

                    // An empty bundleId falls back to this package name.
                    var verifyPurchaseContent = new StringContent((new JObject
                    {
                        new JProperty("Id", productId),
                        new JProperty("BundleId", string.IsNullOrEmpty(bundleIdToSend) ? Android.App.Application.Context.PackageName : bundleIdToSend),
                        new JProperty("TransactionId", transactionId),
                        new JProperty("DeveloperPayload", developerPayload),
                        new JProperty("PurchaseToken", token),
                        new JProperty("SignedData", signedData),
                        new JProperty("Signature", signature)
                    }
                    ).ToString());
                    verifyPurchaseContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    System.Net.Http.HttpResponseMessage verifyResponse = await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/VerifyGoogleInAppPurchase"),
                        verifyPurchaseContent);

                    var verifyResponseStatusCode = verifyResponse.StatusCode;
                    switch (verifyResponseStatusCode)
                    {
                        // OK clears the flag and falls through to the local signature check at the
                        // end.
                        case System.Net.HttpStatusCode.OK:
                            appSettings.RequiresNewPurchaseValidation = false;
                            break;

                        // These four codes count as a rejection by the server.
                        case System.Net.HttpStatusCode.BadRequest:
                        case System.Net.HttpStatusCode.PaymentRequired:
                        case System.Net.HttpStatusCode.ExpectationFailed:
                        case System.Net.HttpStatusCode.NotAcceptable:
                            return RespondWithInvalidResponse(appSettings, signedData, signature);
                    
                        // Any other status sets the flag, unless skipped, and lets the local check
                        // decide this call.
                        default:
                            if (skipNewValidationFlag)
                            {
                                return false;
                            }
                            else
                            {
                                appSettings.RequiresNewPurchaseValidation = true;
                            }
                            break;
                    }
                }
            }
            catch (HttpRequestException)
            {
                // When FormsApp.CheckPurchases is set, network failures and timeouts propagate to
                // the caller instead of falling back to the local check.
                if (FormsApp.CheckPurchases)
                {
                    throw;
                }
                else if (!skipNewValidationFlag)
                {
                    appSettings.RequiresNewPurchaseValidation = true;
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                if (FormsApp.CheckPurchases)
                {
                    throw;
                }
                else if (!skipNewValidationFlag)
                {
                    appSettings.RequiresNewPurchaseValidation = true;
                }
            }
            catch (Exception ex)
            {
                // Other errors are reported with the purchase fields, then rethrown or handled
                // like a server rejection.
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {
                    { "signedData", signedData },
                    { "signature", signature },
                    { "productId", productId },
                    { "transactionId", transactionId }
                });
                if (FormsApp.CheckPurchases)
                {
                    throw;
                }
                else
                {
                    return RespondWithInvalidResponse(appSettings, signedData, signature);
                }
            }

            // Binds to the private two-argument overload, since C# prefers the candidate that
            // needs no default arguments over the public one.
            return VerifyPurchase(signedData, signature);
        }

        /// <summary>
        /// Rejection while the flag is clear sets it and returns the local signature check;
        /// rejection while it is set clears it and returns false. E.g. the first rejection returns
        /// the local result, an immediate second one returns false.
        /// </summary>
        private bool RespondWithInvalidResponse(IAppSettings appSettings, string signedData, string signature)
        {
            if (!appSettings.RequiresNewPurchaseValidation)
            {
                appSettings.RequiresNewPurchaseValidation = true;
                return VerifyPurchase(signedData, signature);
            }
            else
            {
                appSettings.RequiresNewPurchaseValidation = false;
                return false;
            }
        }

        private bool VerifyPurchase(string signedData, string signature)
        {
            // The key is built from the three parts of Metadata.InAppPurchaseVerify, passed
            // through TransformString with 1, 2 and 3 in that order and joined; the plugin then
            // checks the signature over signedData with this key.
            string[] metadata = Metadata.InAppPurchaseVerify;
            string finalKey = InAppBillingImplementation.InAppBillingSecurity.TransformString(metadata[0], 1) +
                              InAppBillingImplementation.InAppBillingSecurity.TransformString(metadata[1], 2) +
                              InAppBillingImplementation.InAppBillingSecurity.TransformString(metadata[2], 3);
            return InAppBillingImplementation.InAppBillingSecurity.VerifyPurchase(finalKey, signedData, signature);
        }
    }
}
