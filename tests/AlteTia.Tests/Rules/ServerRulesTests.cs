/*
 * Runs the Android HttpClientService and purchase verifier in this process against a separate
 * backend process, whose URL the constructor stores in ALTETIA_SERVER before the in-process
 * Android start. The tests check results either through the backend's data folder, by reading the
 * sponsoring log and seeding affiliate counts, or through the service's answers and the settings.
 * Dispose clears the variable first, so later tests fall back to the unmodified URLs, and then
 * releases the home folder and the backend.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AlteTia.Droid.DependencyServices;
using AlteTia.Tests.Harness;
using Xunit;

namespace AlteTia.Tests.Rules
{
    /// <summary>
    /// Droid's HttpClientService in this process, pointed by ALTETIA_SERVER at the backend stand-in.
    /// </summary>
    public sealed class ServerRulesTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the backend exists and has a URL
        /// when the constructor reads it.
        /// </summary>
        private readonly BackendProcess _backend = new BackendProcess();
        private readonly TempFolder _home = new TempFolder(home: true);
        private readonly HttpClientService _service = new HttpClientService();

        public ServerRulesTests()
        {
            // The variable is set before StartAndroid, so anything read during the start already
            // points at the backend.
            Environment.SetEnvironmentVariable("ALTETIA_SERVER", _backend.Url);
            InProcess.StartAndroid();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ALTETIA_SERVER", null);
            _home.Dispose();
            _backend.Dispose();
        }

        [Fact]
        public async Task SponsoringPurchaseIsReported()
        {
            await _service.ReportSponsoringPurchase("Al", "al@example.org", "com.zalvavex.altetia.tiptiny", 0.99, "EUR");
            // The service writes to the backend, and the test confirms it only through the log
            // file in the backend's data folder.
            Assert.Contains("\"Mail\": \"al@example.org\"", File.ReadAllText(Path.Combine(_backend.DataFolder, "sponsoring.log")));
        }

        [Fact]
        public async Task AffiliateCountsComeBackFromTheMaskedAnswer()
        {
            string small = Guid.NewGuid().ToString(), big = Guid.NewGuid().ToString("B").ToUpper();
            // One key is in the plain form and one in the braced uppercase form, and each is
            // queried exactly as written.
            File.WriteAllText(Path.Combine(_backend.DataFolder, "affiliates.json"), $"{{\"{small}\": 12, \"{big}\": 21000}}");

            Assert.Equal(12, await _service.GetAffiliateCount(small));
            Assert.Equal(21000, await _service.GetAffiliateCount(big));
            // An id missing from the file yields 0 rather than an error.
            Assert.Equal(0, await _service.GetAffiliateCount(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task PurchaseVerificationIsRefused()
        {
            var settings = InProcess.Register();
            var verify = new InAppBillingVerifyPurchase();

            // The first refusal asks for a new validation, the second ends it; neither lets the purchase count.
            Assert.False(await verify.VerifyPurchase("{\"purchaseToken\":\"t\"}", "signature", "com.zalvavex.altetia.removeads", "tx"));
            Assert.True(settings.RequiresNewPurchaseValidation);
            Assert.False(await verify.VerifyPurchase("{\"purchaseToken\":\"t\"}", "signature", "com.zalvavex.altetia.removeads", "tx"));
            Assert.False(settings.RequiresNewPurchaseValidation);
            // After both refusals, the verification data is still stored under the product id.
            Assert.Contains("com.zalvavex.altetia.removeads", settings.UnlockVerifyData.Keys);
        }

        [Fact]
        public async Task CloudSyncRefusesUnknownCodes()
        {
            // A code the server does not know returns this error text instead of a code.
            Assert.Equal("ERROR: unknown code", await _service.UploadProgressDataAsync("Progress::e30=", "ABCDE-12345"));

            // A known code is updated in place: a later download gets the new data.
            var code = await _service.UploadProgressDataAsync("Progress::e30=");
            // The code is accepted with a hyphen inserted after its fifth character, as in
            // ABCDE-12345, and comes back in its original form.
            Assert.Equal(code, await _service.UploadProgressDataAsync("Progress::bmV3", code.Insert(5, "-")));
            // The lowercased code still finds the entry, so codes are matched regardless of case.
            Assert.Equal("Progress::bmV3", await _service.DownloadProgressDataAsync(code.ToLower()));
        }
    }
}
