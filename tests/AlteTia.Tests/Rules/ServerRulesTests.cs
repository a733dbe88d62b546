using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Droid.DependencyServices;
using AlteTia.Tests.Harness;
using Android.App;
using Android.Runtime;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Plugin.CurrentActivity;
using Xunit;

namespace AlteTia.Tests.Rules
{
    /// <summary>
    /// Droid's HttpClientService in this process, pointed by ALTETIA_SERVER at the backend stand-in.
    /// </summary>
    public sealed class ServerRulesTests : IDisposable
    {
        private readonly BackendProcess _backend = new BackendProcess();
        private readonly string _home = Path.Combine(Path.GetTempPath(), "altetia-server-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly HttpClientService _service = new HttpClientService();

        public ServerRulesTests()
        {
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("ALTETIA_DATA", _home);
            Environment.SetEnvironmentVariable("ALTETIA_SERVER", _backend.Url);
            if (Application.Context == null)
                new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Xamarin.Forms.Forms.Init(Application.Context, null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ALTETIA_SERVER", null);
            Environment.SetEnvironmentVariable("ALTETIA_DATA", null);
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            _backend.Dispose();
            Directory.Delete(_home, true);
        }

        internal sealed class Setup : MvxSetup
        {
            protected override void InitializeFirstChance(IMvxIoCProvider ioc)
            {
                var settings = new AppSettings(new MvxMessengerHub(), null);
                settings.Init(new Mode { Key = "First" });
                ioc.RegisterSingleton<IAppSettings>(settings);
                ioc.RegisterSingleton<ICoreService>(new CoreService());
            }
        }

        private string Log(string name) => File.ReadAllText(Path.Combine(_backend.DataFolder, name));

        [Fact]
        public async Task EveryCallGetsAnAnswer()
        {
            new Setup().Initialize();
            CrossCurrentActivity.Current.Activity = new Activity();
            var id = Guid.NewGuid().ToString();

            Assert.True(await _service.VerifyUniqueID(id));
            Assert.Equal(0, await _service.GetAffiliateCount(id));
            var code = await _service.UploadProgressDataAsync("Progress::e30=");
            Assert.Matches("^[A-Z0-9]{10}$", code);
            Assert.Equal("Progress::e30=", await _service.DownloadProgressDataAsync(code));
            await _service.SubmitSupportRequestDataAsync("TICKET01", "Bugreport");
            Assert.Contains("\"SupportID\": \"TICKET01\"", Log("support.log"));
            await _service.ReportSponsoringPurchase("Al", "al@example.org", "com.zalvavex.altetia.tiptiny", 0.99, "EUR");
            Assert.Contains("\"Mail\": \"al@example.org\"", Log("sponsoring.log"));
            var sponsors = await _service.GetSponsors();
            Assert.Equal(new[] { "Mira Holt", "Jonas Brandt", "Ida Sommer" }, sponsors.Select(s => s.Name));
        }

        [Fact]
        public async Task AffiliateCountsComeBackFromTheMaskedAnswer()
        {
            string small = Guid.NewGuid().ToString(), big = Guid.NewGuid().ToString("B").ToUpper();
            File.WriteAllText(Path.Combine(_backend.DataFolder, "affiliates.json"), $"{{\"{small}\": 12, \"{big}\": 21000}}");

            Assert.Equal(12, await _service.GetAffiliateCount(small));
            Assert.Equal(21000, await _service.GetAffiliateCount(big));
            Assert.Equal(0, await _service.GetAffiliateCount(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task PurchaseVerificationIsRefused()
        {
            new Setup().Initialize();
            var settings = MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>();
            var verify = new InAppBillingVerifyPurchase();

            // The first refusal asks for a new validation, the second ends it; neither lets the purchase count.
            Assert.False(await verify.VerifyPurchase("{\"purchaseToken\":\"t\"}", "signature", "com.zalvavex.altetia.removeads", "tx"));
            Assert.True(settings.RequiresNewPurchaseValidation);
            Assert.False(await verify.VerifyPurchase("{\"purchaseToken\":\"t\"}", "signature", "com.zalvavex.altetia.removeads", "tx"));
            Assert.False(settings.RequiresNewPurchaseValidation);
            Assert.Contains("com.zalvavex.altetia.removeads", settings.UnlockVerifyData.Keys);
        }

        [Fact]
        public async Task CloudSyncRefusesUnknownCodes()
        {
            Assert.Equal("ERROR: unknown code", await _service.DownloadProgressDataAsync("ABCDE-12345"));
            Assert.Equal("ERROR: unknown code", await _service.UploadProgressDataAsync("Progress::e30=", "ABCDE-12345"));

            // A known code is updated in place: a later download gets the new data.
            var code = await _service.UploadProgressDataAsync("Progress::e30=");
            Assert.Equal(code, await _service.UploadProgressDataAsync("Progress::bmV3", code.Insert(5, "-")));
            Assert.Equal("Progress::bmV3", await _service.DownloadProgressDataAsync(code.ToLower()));
        }
    }
}
