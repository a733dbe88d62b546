using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    /// <summary>
    /// Base for repositories that fetch JSON over HTTP with Basic authentication and JSON-only
    /// Accept headers.
    /// </summary>
    public abstract class BaseWebRepository
    {
        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("USERNAME_PLACEHOLDER:PASSWORD_PLACEHOLDER"))),
                    Accept = {new MediaTypeWithQualityHeaderValue("application/json")}
                }
            };

            return httpClient;
        }

        /// <summary>
        /// A failure in the request or in parsing is thrown to the caller, so it can tell an error
        /// from an empty result.
        /// </summary>
        protected async Task<T> GetAsync<T>(string url) where T: new()
        {
            var client = CreateHttpClient();

            var response = await client.GetStringAsync(url);

            // Parsing runs on a thread-pool thread so a large payload does not block the
            // calling context.
            var results = (await Task.Run(() => JsonConvert.DeserializeObject<T>(response)));
            
            return results;
        }
    }
}
