/*
 * Checks the product and affiliate unlock tables against the default locked view models and modes.
 * It then drives the purchase service, after an in-process Android start, against the billing
 * plugin's static TestOwned list to see which grants reach the settings. It also checks how
 * ALTETIA_SERVER rewrites URLs and which stored equipment progress the migration service flags.
 * Each test that fills TestOwned clears it in a finally block, because the list belongs to the
 * type and would otherwise carry into later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Services;
using AlteTia.Droid.DependencyServices;
using AlteTia.Resources;
using AlteTia.Tests.Harness;
using MvvmCross.Plugin.Messenger;
using Plugin.InAppBilling;
using Xunit;

namespace AlteTia.Tests.Rules
{
    /// <summary>
    /// The lock and grant rules (Metadata and the purchase service), the server setting and the migration check.
    /// </summary>
    public sealed class MetadataRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own temporary home folder,
        /// and Dispose releases it afterwards.
        /// </summary>
        private readonly TempFolder _home = new TempFolder(home: true);

        public void Dispose() => _home.Dispose();

        [Fact]
        public void GuidesTipsAndModeSecondAreLockedAndEveryGrantOpensThem()
        {
            // Sorting makes the view model comparison independent of the order the defaults come
            // back in, while the modes list is compared as returned.
            Assert.Equal(new[] { "GuideSelectionViewModel", "TipsAndTricksViewModel" }, Metadata.GetDefaultLockedViewModels().OrderBy(v => v));
            Assert.Equal(new[] { "Second" }, Metadata.GetDefaultLockedModes());
            Assert.Empty(Metadata.GetDefaultLockedGuides());

            // The checks compare "viewModel:<name>" and "mode:<key>" tokens with the granted ones.
            var locked = Metadata.GetDefaultLockedViewModels().Select(v => "viewModel:" + v).Concat(Metadata.GetDefaultLockedModes().Select(m => "mode:" + m)).ToList();
            // Every subscription may grant only locked tokens plus special:RemoveAds.
            // Assert.Subset takes the expected superset first, so an empty mapping would also
            // pass.
            foreach (var subscription in Metadata.InAppPurchaseSubscriptionProductIdentifiers)
                Assert.Subset(new HashSet<string>(Metadata.InAppPurchaseUnlockMapping[subscription]), new HashSet<string>(locked.Append("special:RemoveAds")));
            Assert.Equal(new[] { "special:RemoveAds" }, Metadata.InAppPurchaseUnlockMapping[Metadata.INAPPPURCHASE_REMOVE_ADS_IDENTIFIER]);
            // ContainsKey is the predicate, so this fails if any tip identifier appears as a key;
            // tips unlock nothing.
            Assert.DoesNotContain(Metadata.InAppPurchaseTipProductIdentifiers, Metadata.InAppPurchaseUnlockMapping.ContainsKey);
            // The entry under key 10 must hold exactly the locked tokens, compared after sorting,
            // while the entry under 20 holds only ad removal.
            Assert.Equal(locked.OrderBy(t => t), Metadata.AffiliateUnlockMapping[10].OrderBy(t => t));
            Assert.Equal(new[] { "special:RemoveAds" }, Metadata.AffiliateUnlockMapping[20]);
        }

        /// <summary>
        /// The service gets the same hub the test listens on. The strong subscription keeps the
        /// answers.Add handler alive for the whole test, so the MvvmCross messenger cannot drop it
        /// the way it may drop a weak reference.
        /// </summary>
        private static (AppSettings, InAppPurchaseService, List<InAppPurchaseResponse>) NewStore()
        {
            InProcess.StartAndroid();
            var messenger = new MvxMessengerHub();
            var answers = new List<InAppPurchaseResponse>();
            messenger.Subscribe<InAppPurchaseResponse>(answers.Add, MvxReference.Strong);
            var settings = InProcess.Settings(messenger);
            return (settings, new InAppPurchaseService(settings, messenger, new InAppBillingVerifyPurchase(), new VersionService()), answers);
        }

        [Fact]
        public async Task RestoreGrantsOnlyWhatTheStoreOwns()
        {
            var (settings, service, answers) = NewStore();
            // With nothing owned, restore must publish exactly one failed answer and grant
            // nothing.
            await service.RestoreUnlockAsync(true);
            Assert.False(answers.Single().Success);
            Assert.Empty(settings.PurchasedUnlocks);
            Assert.False(settings.RemoveAds);

            var yearly = Metadata.InAppPurchaseSubscriptionProductIdentifiers.Last();
            CrossInAppBilling.TestOwned.Add((ItemType.Subscription, new InAppBillingPurchase { ProductId = yearly, PurchaseToken = "t1", State = PurchaseState.Purchased }));
            // The tip is pending and has no unlock mapping, so every expected unlock must come
            // from the subscription alone.
            CrossInAppBilling.TestOwned.Add((ItemType.InAppPurchase, new InAppBillingPurchase { ProductId = "com.zalvavex.altetia.tipbig", PurchaseToken = "t2", State = PurchaseState.Pending }));
            try
            {
                await service.RestoreUnlockAsync(true);
            }
            finally
            {
                CrossInAppBilling.TestOwned.Clear();
            }
            // unlock:all is in no subscription mapping checked above, so the restore itself adds
            // it. special:RemoveAds does not appear as a token and shows up only as
            // settings.RemoveAds.
            Assert.Equal(new[] { "mode:Second", "unlock:all", "viewModel:GuideSelectionViewModel", "viewModel:TipsAndTricksViewModel" }, settings.PurchasedUnlocks.OrderBy(u => u));
            Assert.True(settings.RemoveAds);
            Assert.True(settings.IsAboUnlock);
            // The only answer is still the one from the failed first restore, so the successful
            // restore published none.
            Assert.Single(answers);
        }

        [Fact]
        public async Task PendingPaymentIsKeptAndGrantedOnceTheStoreHasIt()
        {
            var (settings, service, answers) = NewStore();
            var removeAds = Metadata.INAPPPURCHASE_REMOVE_ADS_IDENTIFIER;
            var purchase = new InAppBillingPurchase { ProductId = removeAds, PurchaseToken = "t3", State = PurchaseState.PaymentPending };
            CrossInAppBilling.TestOwned.Add((ItemType.InAppPurchase, purchase));
            try
            {
                // The store reports PaymentPending, so the product is kept in OpenPurchases and
                // neither ad removal nor a successful answer follows.
                await service.PurchaseAsync(removeAds);
                Assert.Equal(new[] { removeAds }, settings.OpenPurchases);
                Assert.False(settings.RemoveAds || answers.Single().Success);

                // The owned list holds this same object, so changing its state makes the next
                // store query report it as purchased.
                purchase.State = PurchaseState.Purchased;
                // Processing open purchases again now grants the product and empties the list.
                await service.AcknowledgeConsumeOpenPurchases();
                Assert.Empty(settings.OpenPurchases);
                Assert.True(settings.RemoveAds);
            }
            finally
            {
                CrossInAppBilling.TestOwned.Clear();
            }
        }

        [Fact]
        public void ServerSettingReplacesOnlySchemeAndHost()
        {
            // The variable is process-wide, so the previous value is saved here and put back in
            // finally.
            var old = Environment.GetEnvironmentVariable("ALTETIA_SERVER");
            try
            {
                // With the variable unset, ServerUrl returns its argument unchanged.
                Environment.SetEnvironmentVariable("ALTETIA_SERVER", null);
                Assert.Equal("https://backend.example/apps/api/v1/GetSponsors", Metadata.ServerUrl("https://backend.example/apps/api/v1/GetSponsors"));
                Environment.SetEnvironmentVariable("ALTETIA_SERVER", "http://127.0.0.1:5080/");
                // Scheme, host and port are replaced, the path is kept, and the setting's trailing
                // slash does not double the slash before the path.
                Assert.Equal("http://127.0.0.1:5080/apps/api/v1/GetSponsors", Metadata.ServerUrl("https://backend.example/apps/api/v1/GetSponsors"));
                // Both templates are read after the variable is set and already use it;
                // string.Format fills their placeholders.
                Assert.Equal("http://127.0.0.1:5080/hash.sha1", string.Format(Metadata.DownloadUrls.Single(), "hash.sha1"));
                Assert.Equal("http://127.0.0.1:5080/apps/api/v1/GetSpeedrunEntries?game=g&category=c", string.Format(Metadata.SpeedrunEntriesUrl, "g", "c"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ALTETIA_SERVER", old);
            }
        }

        [Fact]
        public void OnlyFlatEquipmentProgressNeedsMigration()
        {
            InProcess.Register();
            var migration = new MigrationService();

            // Only equipment progress with flat top-level flags needs migration. The nested form
            // under a key such as First, an empty object and other data keys all return false.
            Assert.True(migration.DataNeedsMigration("EquipmentProgress", "{\"sword\":true}"));
            Assert.False(migration.DataNeedsMigration("EquipmentProgress", "{\"First\":{\"sword\":true}}"));
            Assert.False(migration.DataNeedsMigration("EquipmentProgress", "{}"));
            Assert.False(migration.DataNeedsMigration("Progress", "{\"entry\":true}"));
        }
    }
}
