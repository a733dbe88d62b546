/*
 * Drives the app end to end through AppProcess for the account features, checking its screens as
 * text, the preferences and secure storage it writes, and the files a BackendProcess records in
 * its own data folder. Tests that need the server start a BackendProcess first and hand its
 * Environment to the app, so ALTETIA_SERVER points at that loopback port. The other tests run with
 * no server and check that each online action fails with a dialog. Each test gets its own
 * TempFolder in _data, passed to the app as its data folder where a test needs one, and removed
 * again in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels;
using AlteTia.Tests.Harness;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlteTia.Tests.Jobs
{
    /// <summary>
    /// Push messages, sync, purchases, sponsors, sharing and referrals, help, information and settings.
    /// </summary>
    public sealed class AccountTests : IDisposable
    {
        /// <summary>
        /// Two messages for the push store: "a" is pinned and older, while "b" is newer, not pinned
        /// and carries an extended text in CustomData. The word true occurs only in the Sticky
        /// value, which the store test relies on when it replaces it to unpin both.
        /// </summary>
        private const string PushData = "[{\"ID\":\"a\",\"Title\":\"Old news\",\"Message\":\"First line\",\"Received\":\"2026-01-02T10:00:00\",\"Sticky\":true}," +
            "{\"ID\":\"b\",\"Title\":\"Fresh news\",\"Message\":\"Update is out\",\"Received\":\"2026-03-04T10:00:00\",\"CustomData\":{\"extended\":\"More text\"}}]";

        /// <summary>
        /// xUnit builds a new instance for every test, so every test starts with an empty folder
        /// holding only Documents/.
        /// </summary>
        private readonly TempFolder _data = new TempFolder();

        public void Dispose() => _data.Dispose();

        /// <summary>
        /// The store is written to Documents/ in the folder, which is then handed to the app as its
        /// data folder.
        /// </summary>
        [Fact]
        public void PushMessagesListPinnedFirstSearchAndOpen()
        {
            _data.Write("Documents/push_data.json", PushData);
            using (var app = AppProcess.Home(dataFolder: _data.Path))
            {
                var list = app.Open("Messages");
                // The pinned message must come first although it is the older one.
                Assert.True(list.IndexOf("Old news") < list.IndexOf("Fresh news"), list);
                // "update" appears only in the other message's body and in a different case, so
                // the filter is expected to search message text and ignore case.
                Assert.DoesNotContain("Old news", app.Send("type Search update"));
                Assert.Contains("Fresh news", app.Screen);
                var message = app.Send("tap Fresh news");
                // The opened message starts with its title and also shows the extended text from
                // CustomData.
                Assert.StartsWith("Fresh news", message);
                Assert.Contains("More text", message);
            }
        }

        /// <summary>
        /// Runs the view model in this test process instead of in the app, with HOME set to the
        /// temporary folder, where the file repository is expected to find the store; HOME is
        /// restored when the folder is disposed.
        /// </summary>
        [Fact]
        public void PushMessagesPinAndDeleteRewriteTheStore()
        {
            using (var home = new TempFolder(home: true))
            {
                var file = home.Write("Documents/push_data.json", PushData.Replace("true", "false"));
                var messenger = new MvxMessengerHub();
                var viewModel = new PushMessageHistoryViewModel(Acr.UserDialogs.UserDialogs.Instance, messenger, null, new PushDataFileRepository(messenger));
                viewModel.ViewAppeared();
                // With both messages unpinned, the list is expected newest first.
                Assert.Equal(new[] { "Fresh news", "Old news" }, viewModel.Data.Select(d => d.Title));

                // Pinning the older message at index 1 moves it to the top.
                viewModel.ToggleStickyCommand.Execute(viewModel.Data[1]);
                Assert.Equal(new[] { "Old news", "Fresh news" }, viewModel.Data.Select(d => d.Title));
                // Index 1 now holds the newer message, so deleting it leaves one entry, and the
                // rewritten file must hold the older message with its pin set.
                viewModel.DeleteCommand.Execute(viewModel.Data[1]);
                var stored = JArray.Parse(File.ReadAllText(file)).Single();
                Assert.Equal(("Old news", true), ((string)stored["Title"], (bool)stored["Sticky"]));
                Assert.Single(viewModel.Data);
            }
        }

        [Fact]
        public void SyncUploadGivesACodeThatRestoresProgressElsewhere()
        {
            using (var backend = new BackendProcess())
            {
                string code;
                using (var app = AppProcess.Home(backend.Environment))
                {
                    // Ticks one item so the uploaded progress is not empty.
                    app.Send("toggle Piece of Heart 3");
                    app.Open("Settings");
                    app.Send("tap Cross-platform sync");
                    // The group captures the code from the confirmation; it must be two groups of
                    // five upper-case letters or digits joined by a dash, and it is kept as
                    // CrossPlatformSyncID.
                    code = Regex.Match(app.Send("tap Upload"), "Your sync ID is ([A-Z0-9-]+)\\.").Groups[1].Value;
                    Assert.Matches("^[A-Z0-9]{5}-[A-Z0-9]{5}$", code);
                    app.Send("tap OK");
                    Assert.Equal(code, (string)app.Stored()["CrossPlatformSyncID"]);
                }
                // The server keeps each upload as cloudsync/ followed by the code without its dash
                // and .txt.
                Assert.True(File.Exists(Path.Combine(backend.DataFolder, "cloudsync", code.Replace("-", "") + ".txt")));

                // A second start with no data folder passed restores the upload, as another device
                // would.
                using (var app = AppProcess.Home(backend.Environment))
                {
                    app.Open("Settings");
                    app.Send("tap Cross-platform sync");
                    // An id the server does not know must be refused.
                    app.Send("type Sync ID NOSUCH12345");
                    Assert.Contains("unknown code", app.Send("tap Download"));
                    app.Send("tap OK");
                    // The code typed without its dash and in lower case is shown back in its
                    // dashed upper-case form.
                    Assert.Contains("Sync ID: " + code, app.Send("type Sync ID " + code.Replace("-", "").ToLower()));
                    Assert.Contains("Your progress was restored.", app.Send("tap Download"));
                    app.Send("tap OK");
                    // The restored progress holds the key the earlier tick wrote, and the
                    // checklist shows that item ticked.
                    Assert.Contains("\"heartpiece_01\":true", (string)app.Stored()["Progress"]);
                    Assert.Contains("- Piece of Heart 3 (x)", app.Open("Checklists"));
                }
            }
        }

        /// <summary>
        /// With no server, every purchase and the restore fail with a dialog and unlock nothing.
        /// </summary>
        [Fact]
        public void StoreListsProductsButNoPurchaseGoesThroughOffline()
        {
            using (var app = AppProcess.Home())
            {
                var store = app.Open("In-app purchases");
                // The asterisk marks the selected tab.
                Assert.Contains("tabs: [Subscriptions]* [Unlocks] [Tips]", store);
                Assert.Contains("Yearly: 0.99 €", store);
                app.Send("tap Subscribe");
                app.WaitFor("The purchase was not completed.");
                app.Send("tap OK");
                app.Send("tap Restore purchases");
                app.WaitFor("Your purchases could not be restored.");
                app.Send("tap OK");
                Assert.Contains("Remove ads 0.99 €", app.Send("tap Unlocks"));
                app.Send("tap Buy");
                app.WaitFor("The purchase was not completed.");
                app.Send("tap OK");

                var menu = app.Send("menu");
                // Two menu entries stay locked, the messages entry stays hidden, and
                // PurchasedUnlocks is never written.
                Assert.Equal(2, Regex.Matches(menu, "🔒 Locked").Count);
                Assert.DoesNotContain("- Messages", menu);
                Assert.Null(app.Stored("securestorage.json")["PurchasedUnlocks"]);

                // The sponsor list needs the server.
                app.Send("tap Sponsors");
                app.WaitFor("The sponsor list could not be loaded.");
            }
        }

        /// <summary>
        /// Secure storage is seeded with a subscription, its unlocks and a receipt the backend is
        /// expected to refuse; after start the app must withdraw all of them.
        /// </summary>
        [Fact]
        public void SubscriptionTheServerRefusesIsWithdrawnOnStart()
        {
            var product = "com.zalvavex.altetia.subfullunlock.yearly";
            var receipt = new JObject { ["bundleId"] = "com.ZalvaVex.AlteTia", ["signedData"] = "{}", ["signature"] = "s", ["productId"] = product, ["transactionId"] = "t" };
            // UnlockVerifyData is itself a JSON string that maps the product id to the receipt,
            // which is serialized to a string as well.
            _data.Write(".local/share/securestorage.json", new JObject
            {
                ["IsAboUnlock"] = "True", ["RemoveAds"] = "True",
                ["PurchasedUnlocks"] = "[\"unlock:all\",\"mode:Second\",\"viewModel:GuideSelectionViewModel\",\"viewModel:TipsAndTricksViewModel\"]",
                ["UnlockVerifyData"] = new JObject { [product] = receipt.ToString() }.ToString()
            }.ToString());
            using (var backend = new BackendProcess())
            using (var app = AppProcess.Home(backend.Environment, _data.Path))
            {
                // The check runs after start, so the test waits until secure storage shows the
                // subscription off before reading it.
                app.WaitSecureStorage("\"IsAboUnlock\":\"False\"");
                var stored = app.Stored("securestorage.json");
                // The subscription flag, the ad removal and the unlock list must all be reset.
                Assert.Equal(new[] { "False", "False", "[]" }, new[] { "IsAboUnlock", "RemoveAds", "PurchasedUnlocks" }.Select(k => (string)stored[k]));
            }
        }

        /// <summary>
        /// The first tab ranks this app's sponsors and the second all apps, so a sponsor of another
        /// app appears only on the second.
        /// </summary>
        [Fact]
        public void SponsorsRankFromTheServerAndTheFormChecksTheMail()
        {
            using (var backend = new BackendProcess())
            using (var app = AppProcess.Home(backend.Environment))
            {
                var thisApp = app.Open("Sponsors");
                Assert.Contains("- 1 Mira Holt 2 purchases", thisApp);
                Assert.DoesNotContain("Ida Sommer", thisApp);
                Assert.Contains("- 1 Ida Sommer 1 purchases", app.Send("tap All apps"));
                Assert.Contains("- 3 Jonas Brandt", app.Screen);

                app.Send("tap Tips");
                app.Send("toggle List me as a sponsor");
                // A mail without a domain is refused before any purchase starts.
                app.Send("type Name Al");
                app.Send("type E-mail al@");
                Assert.Contains("Please enter a valid e-mail address.", app.Send("tap Buy"));
                app.Send("tap OK");
                app.Send("type E-mail al@example.org");
                app.Send("tap Buy");
                app.WaitFor("The purchase was not completed.");
                // A valid mail is kept in the preferences although the purchase fails, and since
                // nothing was bought, the server writes no sponsoring.log.
                Assert.Equal("al@example.org", (string)app.Stored()["SponsorMail"]);
                Assert.False(File.Exists(Path.Combine(backend.DataFolder, "sponsoring.log")));
            }
        }

        [Fact]
        public void ShareLinkCarriesTheIdentifierAndReferralsUnlock()
        {
            using (var backend = new BackendProcess())
            {
                string id;
                using (var app = AppProcess.Home(backend.Environment, _data.Path))
                {
                    id = app.ShareLinkId();
                    // Copying and sharing must both carry the id that the backend counts referrals
                    // for.
                    Assert.Contains("opened: clipboard: https://apps.example/altetia/?id=" + id, app.Send("tap Copy link"));
                    Assert.Matches("opened: share: .*" + id, app.Send("tap Share"));
                }

                // 10 referrals open the locked features from the next start on, 20 also remove the ads.
                backend.Refer(id, 10);
                using (var app = AppProcess.Home(backend.Environment, _data.Path))
                {
                    // The grant is stored during start, so the test waits for the unlocked mode in
                    // secure storage; at 10 the ads still show and RemoveAds is not set.
                    app.WaitSecureStorage("mode:Second");
                    Assert.Contains("[ad]", app.Open("Statistics"));
                    Assert.Null(app.Stored("securestorage.json")["RemoveAds"]);
                }

                backend.Refer(id, 20);
                using (var app = AppProcess.Home(backend.Environment, _data.Path))
                {
                    // The features granted at 10 are already stored, so the menu is open at once;
                    // the ad removal for 20 arrives later and is waited for afterwards.
                    Assert.DoesNotContain("Locked", app.Send("menu"));
                    app.WaitSecureStorage("RemoveAds");
                    Assert.DoesNotContain("[ad]", app.Send("tap Statistics"));
                }
            }
        }

        [Fact]
        public void HelpAsksForTheFaqOnceAndBugReportsReachTheServer()
        {
            using (var backend = new BackendProcess())
            using (var app = AppProcess.Home(backend.Environment))
            {
                // The page first offers the FAQ before any contact options.
                Assert.Contains("[Open FAQ] [I still need help]", app.Open("Help"));
                app.Send("tap I still need help");
                // A bug report opens the form with an eight-character ticket id, captured here to
                // compare with the server's record.
                var ticket = Regex.Match(app.Send("tap Report a bug"), "opened: https://helpdesk\\.example/bugreport/\\?appName=AlteTia&appVersion=1\\.0&.*&ticketID=([A-Z0-9]{8})").Groups[1].Value;
                // support.log holds one JSON report that may span lines; joining them without
                // separators rebuilds it, and Aggregate throws if the file is empty.
                var report = JObject.Parse(File.ReadAllLines(Path.Combine(backend.DataFolder, "support.log")).Aggregate((a, b) => a + b));
                Assert.Equal(ticket, (string)report["SupportID"]);
                Assert.Equal("Bugreport", (string)report["ContactType"]);
                // The other help cells open the contact form, a mail and the FAQ.
                Assert.Contains("opened: https://helpdesk.example/contact/?subject=AlteTia (1.0)", app.Send("tap Contact form"));
                Assert.Contains("opened: mailto:support@helpdesk.example", app.Send("tap E-mail"));
                Assert.Contains("opened: https://helpdesk.example/faq", app.Send("tap FAQ"));
                // Once the FAQ was opened, neither page offers it again; the two screens are
                // joined so one check covers both.
                Assert.DoesNotContain("[Open FAQ]", app.Open("Information") + app.Open("Help"));
            }
        }

        [Fact]
        public void InformationShowsVersionUsedSoftwareAndLegalTexts()
        {
            using (var app = AppProcess.Home())
            {
                // Name and version each stand on their own line.
                Assert.Contains("AlteTia\n1.0\n", app.Open("Information"));
                Assert.Contains("opened: https://play.google.com/store/apps/developer?id=", app.Send("tap More from the developer"));
                app.Send("tap Settings");
                var software = app.Send("tap Used software");
                Assert.Contains("- Newtonsoft.Json (13.0.4)", software);
                // Each used library links to its site.
                Assert.Contains("opened: https://www.newtonsoft.com/json", app.Send("tap Newtonsoft.Json (13.0.4)"));
                app.Send("back");
                // Each legal page starts with its cell's title and a web: line, and must contain a
                // phrase from its text.
                foreach (var (cell, text) in new[] { ("Terms of service", "not affiliated"), ("Privacy policy", "data privacy settings"), ("Imprint", "Contact:") })
                {
                    var page = app.Send("tap " + cell);
                    Assert.StartsWith(cell + "\nweb: ", page);
                    Assert.Contains(text, page);
                    app.Send("back");
                }
            }
        }

        /// <summary>
        /// Each setting changed here must reach the preferences, and each deletion asks first.
        /// </summary>
        [Fact]
        public void SettingsAreStoredAndDeletionsAskFirst()
        {
            // Only the .mbtiles file counts as map data; the text file must survive the deletion.
            var map = _data.Write("Documents/overworld.mbtiles", "tiles");
            var other = _data.Write("Documents/readme.txt", "not a map");
            using (var app = AppProcess.Home(dataFolder: _data.Path))
            {
                // Ticks an item so the later progress deletion has something to remove.
                app.Send("toggle Piece of Heart 3");
                app.Open("Settings");
                app.Send("toggle Keep screen on");
                app.Send("toggle Checklist summary");
                app.Send("tap Theme");
                Assert.Contains("- Theme\nLight", app.Send("tap Light"));
                app.Send("tap Column width");
                app.Send("tap 150%");
                app.Send("tap Language");
                Assert.Contains("[dialog] Restart required", app.Send("tap Deutsch"));
                app.Send("tap OK");
                var preferences = app.Stored();
                // Pairs each expected value with its key: both toggles flipped, the Light theme,
                // 150% stored as 1.5, and the German language code.
                Assert.Equal(new[] { "True", "False", "Light", "1.5", "de" },
                    new[] { "KeepScreenActive", "ShowChecklistSummary", "SelectedAppTheme", "FlowColumnWidth", "SelectedLanguage" }.Select(k => (string)preferences[k]));

                // Answering No keeps the map; Yes removes it.
                app.Send("tap Delete map data");
                app.Send("tap No");
                Assert.True(File.Exists(map));
                app.Send("tap Delete map data");
                app.Send("tap Yes");
                Assert.False(File.Exists(map));
                Assert.True(File.Exists(other));
                app.Send("tap Delete progress");
                app.Send("tap Delete progress only");
                app.Send("tap Yes");
                // Deleting only progress leaves an empty JSON object.
                Assert.Equal("{}", (string)app.Stored()["Progress"]);
                app.Send("tap Delete user markers");
                app.Send("tap Yes");
                Assert.Equal("[]", (string)app.Stored()["UserMarkers"]);

                app.Send("tap Data privacy");
                // Turning personalized ads off is stored only after Save.
                app.Send("toggle Allow personalized ads");
                app.Send("tap Save");
                Assert.Equal("False", (string)app.Stored()["AllowPersonalizedAds"]);
                // Without a server, the restore fails here too.
                app.Send("tap Restore purchases");
                app.WaitFor("Your purchases could not be restored.");
            }
        }
    }
}
