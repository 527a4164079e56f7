/*
 * Get and Post each build a fresh Client through CreateClient, so the user agent and credentials
 * are read at call time. The Client only collects headers; each send copies them onto a new
 * HttpRequestMessage and sends it through the one static HttpClient. The reply is wrapped in
 * Response, which exposes status, max-age and body. The public helpers reduce that to body text or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// The legacy HTTP service of the EPG, search and station-list services. Every client sends the
    /// app's user agent and, when the auth file carries credentials, basic authorisation.
    /// </summary>
    public class HttpRequestService : IHttpRequestService
    {
        // One HttpClient for all requests, so sockets are reused; headers go on each request.
        private static readonly HttpClient SharedClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly IDynamicUserAgent _userAgent;
        private readonly IAuthRepository _authRepository;

        public HttpRequestService(IDynamicUserAgent userAgent, IAuthRepository authRepository)
        {
            _userAgent = userAgent;
            _authRepository = authRepository;
        }

        public IHttpClient CreateClient()
        {
            var client = new Client();
            // Read from the dynamic user agent on each CreateClient, so a change applies to the
            // next request.
            client.AddHeader("User-Agent", _userAgent.UserAgent);
            var authFile = _authRepository.AuthFile;
            // Credentials are added only when both user name and password are non-empty.
            if (!string.IsNullOrEmpty(authFile?.Username) && !string.IsNullOrEmpty(authFile.Password))
            {
                // Example: user "user" and password "pw" encode "user:pw" to "dXNlcjpwdw==".
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(authFile.Username + ":" + authFile.Password));
                client.AddHeader("Authorization", "Basic " + credentials);
            }
            return client;
        }

        public async Task<string> Get(string url)
        {
            // CreateClient is called per request, so no client is reused between calls.
            return await BodyOrNull(CreateClient().Get(url)).ConfigureAwait(false);
        }

        public async Task<string> Post(string url)
        {
            return await BodyOrNull(CreateClient().Post(url)).ConfigureAwait(false);
        }

        public async Task<string> Post(string url, string body)
        {
            return await BodyOrNull(CreateClient().Post(url, body)).ConfigureAwait(false);
        }

        /// <summary>
        /// The body text of a 2xx response; null for any other status.
        /// </summary>
        private static async Task<string> BodyOrNull(Task<IHttpResponse> request)
        {
            var response = await request.ConfigureAwait(false);
            // The range is inclusive: 204 returns its (likely empty) body, while 304 or 404 give
            // null.
            if (response.Code < 200 || response.Code > 299)
            {
                return null;
            }
            return await response.LoadContentAsync().ConfigureAwait(false);
        }

        private sealed class Client : IHttpClient
        {
            /// <summary>
            /// A list keeps insertion order and allows a key added twice to send both values.
            /// </summary>
            private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

            public void AddHeader(string key, string val)
            {
                _headers.Add(new KeyValuePair<string, string>(key, val));
            }

            public Task<IHttpResponse> Get(string url)
            {
                return Send(new HttpRequestMessage(HttpMethod.Get, url));
            }

            public Task<IHttpResponse> Post(string url)
            {
                return Send(new HttpRequestMessage(HttpMethod.Post, url));
            }

            public Task<IHttpResponse> Post(string url, string body)
            {
                // The body is sent as UTF-8 JSON.
                return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
            }

            private async Task<IHttpResponse> Send(HttpRequestMessage request)
            {
                // Headers go on each request message, since default headers on the static client
                // would be shared by every caller.
                foreach (var header in _headers)
                {
                    // Content headers such as Content-Type belong to the body, not the request.
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        // Remove first so the added value replaces the one the content set, such
                        // as StringContent's Content-Type.
                        request.Content?.Headers.Remove(header.Key);
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                // No cancellation token is passed; the client's 30-second timeout bounds each
                // send.
                var response = await SharedClient.SendAsync(request).ConfigureAwait(false);
                // The message is kept open so the body can be read later through LoadContentAsync.
                return new Response(response);
            }
        }

        private sealed class Response : IHttpResponse
        {
            private readonly HttpResponseMessage _response;

            public Response(HttpResponseMessage response)
            {
                _response = response;
            }

            /// <summary>
            /// The status enum is cast to its numeric code for the 2xx checks.
            /// </summary>
            public int Code => (int)_response.StatusCode;

            /// <summary>
            /// Seconds from the Cache-Control max-age directive; 0 (stale at once) without one.
            /// </summary>
            public int MaxAge => (int)(_response.Headers.CacheControl?.MaxAge?.TotalSeconds ?? 0);

            public Task<string> LoadContentAsync()
            {
                // ReadAsStringAsync decodes with the charset the response declares.
                return _response.Content.ReadAsStringAsync();
            }
        }
    }
}
