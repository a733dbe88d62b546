/*
 * Implements the app's HTTP calls to its backend on Android: affiliate lookups, cloud sync of
 * progress, support uploads, sponsor reporting and the sponsor list. Each request method opens its
 * own HttpClient, posts form or JSON data that carries the app's package name wherever a bundle ID
 * is sent, and returns the raw body, a parsed value or nothing. GetAffiliateCount alone
 * post-processes its response: it subtracts the ID's GUID bytes, trims trailing zeros and converts
 * the text from base 28 through ToBase, ToBase10 and FromBase10. A static constructor sets the
 * process-wide certificate check before any call runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;

namespace AlteTia.Droid.DependencyServices
{
    /// <summary>
    /// Has no instance fields, so one instance can be shared freely; the only state it touches is
    /// the static certificate callback.
    /// </summary>
    public class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// Runs once, on first use of the type, and replaces the process-wide callback: a server
        /// certificate is accepted only when the platform reports no SSL policy errors.
        /// </summary>
        static HttpClientService()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
        }

        /// <summary>
        /// Returns the count the server reports for uniqueID, or 0 when the decoded text is not a
        /// valid integer; network errors, a body that is not Base64 or an ID that is not a GUID
        /// throw instead.
        /// </summary>
        public async Task<int> GetAffiliateCount(string uniqueID)
        {
            using (var client = new HttpClient())
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>
                {
                    { "bundleId", Android.App.Application.Context.PackageName },
                    { "id", uniqueID }
                };
                string response = await (await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/GetAffiliateCount"), new UrlEncodedContent(requestParams))).Content.ReadAsStringAsync();

                // The body must be Base64 text; Convert.FromBase64String throws FormatException
                // otherwise.
                byte[] data = Convert.FromBase64String(response);
                // Lowercasing and stripping every non-alphanumeric character turns a dashed or
                // braced GUID into its 32-digit form; anything that is not 32 hex digits after
                // this makes the Guid constructor throw.
                Guid guidID = new Guid(System.Text.RegularExpressions.Regex.Replace(uniqueID.ToLower(), "[^A-Za-z0-9]+", String.Empty));
                byte[] guid = guidID.ToByteArray();

                // Only the first 16 bytes are adjusted, since ToByteArray yields 16; byte
                // subtraction wraps, e.g. 0x10 minus 0x20 gives 0xF0.
                for (int i = 0; i < data.Length && i < guid.Length; i++)
                {
                    data[i] -= guid[i];
                }

                // index ends one past the last non-zero byte, so trailing zero padding is cut off;
                // e.g. bytes 31 43 00 00 give index 2 and the text "1C". All-zero data gives 0 and
                // an empty string.
                int index = 0;

                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] > 0)
                    {
                        index = i + 1;
                    }
                }

                // The text is read as base 28 and rewritten in base 10 before parsing; "1C"
                // becomes 1*28 + 12 = 40, so 40 is returned. A failed parse leaves result at 0.
                int.TryParse(ToBase(System.Text.Encoding.UTF8.GetString(data, 0, index), 28, 10), out int result);

                return result;
            }
        }

        /// <summary>
        /// True only when the body is exactly "success"; the HTTP status is not consulted, so an
        /// error page also yields false.
        /// </summary>
        public async Task<bool> VerifyUniqueID(string uniqueID)
        {
            using (var client = new HttpClient())
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>
                {
                    { "bundleId", Android.App.Application.Context.PackageName },
                    { "id", uniqueID }
                };

                string response = await (await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/VerifyAffiliateID"), new UrlEncodedContent(requestParams))).Content.ReadAsStringAsync();
                return response == "success";
            }
        }

        /// <summary>
        /// Returns the raw body for the given sync code whatever the status code; interpreting it
        /// is left to the caller.
        /// </summary>
        public async Task<string> DownloadProgressDataAsync(string code)
        {
            using (var client = new HttpClient())
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>
                {
                    { "bundleId", Android.App.Application.Context.PackageName },
                    { "code", code }
                };

                var response = await (await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/GetCloudSyncData"), new UrlEncodedContent(requestParams))).Content.ReadAsStringAsync();
                return response;
            }
        }

        /// <summary>
        /// Sends progress data as JSON; a null code is serialised as JSON null. The response body
        /// is returned unchanged as the upload code.
        /// </summary>
        public async Task<string> UploadProgressDataAsync(string data, string code = null)
        {
            using (HttpClient client = new HttpClient())
            {
                StringContent uploadDataContent = new StringContent((new JObject
                {
                    new JProperty("BundleId", Android.App.Application.Context.PackageName),
                    new JProperty("Code", code),
                    new JProperty("Data", data)
                }
                ).ToString());
                uploadDataContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                System.Net.Http.HttpResponseMessage uploadCodeResponse =
                    await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/SetCloudSyncData"), uploadDataContent);
                string uploadCode = await uploadCodeResponse.Content.ReadAsStringAsync();
                return uploadCode;
            }
        }

        /// <summary>
        /// Gathers device details, serialised settings, user markers and every cloud-sync progress
        /// value into one JSON document and posts it with the support and install IDs. ICoreService
        /// and IAppSettings must be registered in the MvvmCross container before this runs; the
        /// response is discarded.
        /// </summary>
        public async Task SubmitSupportRequestDataAsync(string supportID, string contactType)
        {
            string installID = MvvmCross.Mvx.IoCProvider.Resolve<ICoreService>().GetIdentifier();

            using (HttpClient client = new HttpClient())
            {
                var appSettings = MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>();

                List<object> entries = new List<object>()
                {
                    new JObject
                    {
                        // The Device data is sent as a JSON string inside the entry rather than a
                        // nested object, the same shape as the Settings entry, which is also a
                        // serialised string.
                        new JProperty("Key", "Device"),
                        new JProperty("Data", new JObject
                        {
                            new JProperty("DeviceType", Xamarin.Essentials.DeviceInfo.DeviceType.ToString()),
                            new JProperty("Idiom", Xamarin.Essentials.DeviceInfo.Idiom.ToString()),
                            new JProperty("Manufacturer", Xamarin.Essentials.DeviceInfo.Manufacturer),
                            new JProperty("Model", Xamarin.Essentials.DeviceInfo.Model),
                            new JProperty("Name", Xamarin.Essentials.DeviceInfo.Name),
                            new JProperty("Platform", Xamarin.Essentials.DeviceInfo.Platform.ToString()),
                            new JProperty("Version", Xamarin.Essentials.DeviceInfo.VersionString),
                            new JProperty("InstallerPackageName", Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.PackageManager.GetInstallerPackageName(Android.App.Application.Context.PackageName))
                        }.ToString())
                    },
                    new JObject
                    {
                        new JProperty("Key", "Settings"),
                        new JProperty("Data", JsonConvert.SerializeObject(appSettings))
                    },
                    new JObject
                    {
                        new JProperty("Key", "UserMarkers"),
                        new JProperty("Data", appSettings.UserMarkers)
                    }
                };

                // Adds one entry per key in CloudSyncKeys.AllProgressKeys, each carrying the value
                // the settings hold for that key.
                entries.AddRange(CloudSyncKeys.AllProgressKeys.Select(key =>
                    new JObject
                    {
                        new JProperty("Key", key),
                        new JProperty("Data", appSettings.GetValueForCloudSyncKey(key))
                    }));

                StringContent uploadDataContent = new StringContent((new JObject
                {
                    new JProperty("SupportID", supportID),
                    new JProperty("InstallID", installID),
                    new JProperty("BundleId", Android.App.Application.Context.PackageName),
                    new JProperty("ContactType", contactType),
                    new JProperty("Entries", entries.ToArray())
                }
                ).ToString());
                uploadDataContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/SubmitSupportRequestData"), uploadDataContent);
            }
        }

        /// <summary>
        /// Reports under the sponsor app ID rather than this package name, together with the
        /// runtime platform name; the response is ignored.
        /// </summary>
        public async Task ReportSponsoringPurchase(string name, string mail, string purchaseID, double price, string currencyCode)
        {
            var reportContent = new StringContent((new JObject
            {
                new JProperty("BundleId", SponsorRootViewModel.SponsorAppID),
                new JProperty("Platform", Xamarin.Forms.Device.RuntimePlatform),
                new JProperty("Name", name),
                new JProperty("Mail", mail),
                new JProperty("PurchaseID", purchaseID),
                new JProperty("Price", price),
                new JProperty("CurrencyCode", currencyCode),
            }
            ).ToString());
            reportContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            using (var client = new HttpClient())
            {
                await client.PostAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/ReportSponsoringPurchase"), reportContent);
            }
        }

        /// <summary>
        /// Fetches the list with GET and deserialises it with Json.NET, which throws on malformed
        /// JSON.
        /// </summary>
        public async Task<Sponsor[]> GetSponsors()
        {
            using (var client = new HttpClient())
            {
                string sponsorsJson = await (await client.GetAsync(Metadata.ServerUrl("https://backend.example/apps/api/v1/GetSponsors"))).Content.ReadAsStringAsync();

                var response = JsonConvert.DeserializeObject<Sponsor[]>(sponsorsJson);
                return response;
            }
        }

        /// <summary>
        /// Converts a digit string between bases by going through an int; e.g. ToBase("1C", 28, 10)
        /// gives "40" and ToBase("40", 10, 16) gives "28".
        /// </summary>
        public static string ToBase(string number, int startBase, int targetBase)
        {
            int s10 = ToBase10(number, startBase);
            string result = FromBase10(s10, targetBase);

            return result;
        }

        public static int ToBase10(string number, int startBase)
        {
            // Bases outside 2–36 yield 0; base 10 is parsed directly by Convert.ToInt32.
            if (startBase < 2 || startBase > 36) return 0;
            if (startBase == 10) return Convert.ToInt32(number);

            char[] charArray = number.ToCharArray();

            // Digits are read most significant first, so the first character is weighted by base
            // to the power length-1.
            int index = charArray.Length - 1;
            int @base = startBase;

            int cVal = 0;
            int result = 0;

            foreach (char c in charArray)
            {
                // Letters map by character code minus 55, so 'A' is 10 and 'Z' is 35; e.g. "1C" in
                // base 28 is 1*28 + 12*1 = 40.
                if (Char.IsNumber(c))
                    cVal = int.Parse(c.ToString());
                else
                    cVal = Convert.ToInt32(c) - 55;

                result += cVal * Convert.ToInt32(Math.Pow(@base, index));
                index--;
            }
            return result;
        }

        public static string FromBase10(int number, int targetBase)
        {
            // Bases outside 2–36 yield an empty string; base 10 uses int.ToString.
            if (targetBase < 2 || targetBase > 36) return "";
            if (targetBase == 10) return number.ToString();

            int @base = targetBase;

            int q = number;
            int r = 0;

            string result = "";

            // Repeated division produces remainders from least significant upward, each prepended;
            // e.g. 40 in base 16 gives remainder 8 and quotient 2, and the 2 is added after the
            // loop, giving "28".
            while (q >= @base)
            {
                r = q % @base;
                q = q / @base;

                if (r < 10)
                    result = r.ToString() + result;
                else
                    result = Convert.ToChar(r + 55).ToString() + result;
            }

            // The final quotient is below the base and becomes the leading digit; a number smaller
            // than the base skips the loop and is handled only here.
            if (q < 10)
                result = q.ToString() + result;
            else
                result = Convert.ToChar(q + 55).ToString() + result;

            return result;
        }
    }
}
