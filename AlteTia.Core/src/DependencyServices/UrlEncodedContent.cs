/*
 * Builds a form-url-encoded HTTP body from name/value pairs. The pairs are encoded into a UTF-8
 * byte array before the base content is built, and then the content type header is set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace AlteTia.Core.DependencyServices
{
    public class UrlEncodedContent : ByteArrayContent
    {
        public UrlEncodedContent(IEnumerable<KeyValuePair<string, string>> nameValueCollection) : base(GetContentByteArray(nameValueCollection))
        {
            Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
        }
 
        private static byte[] GetContentByteArray(IEnumerable<KeyValuePair<string, string>> nameValueCollection)
        {
            // The null check sits here because this helper runs before the base constructor.
            if (nameValueCollection == null)
            {
                throw new ArgumentNullException(nameof(nameValueCollection));
            }
 
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in nameValueCollection)
            {
                // An ampersand goes before every pair except the first.
                if (builder.Length > 0)
                {
                    _ = builder.Append('&');
                }

                _ = builder.Append(Encode(pair.Key));
                _ = builder.Append('=');
                _ = builder.Append(Encode(pair.Value));
            }

            return new UTF8Encoding().GetBytes(builder.ToString());
        }
 
        private static string Encode(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            // For example, key a b with value c&d becomes a+b=c%26d. Null or empty keys and values
            // encode as empty text, so a pair where both are empty gives a lone =.
            return WebUtility.UrlEncode(data)?.Replace("%20", "+");
        }
    }
}
