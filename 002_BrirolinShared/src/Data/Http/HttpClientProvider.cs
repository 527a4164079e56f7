/*
 * Hands out three shared HttpClient instances, each set up for one kind of traffic and built on
 * first request. The constructor wraps each factory method in a Lazy, and each Get method returns
 * that Lazy's Value. Every caller of a given Get therefore shares one client, with its headers and
 * timeout. All three factories start from CreateClientUsingPlatformMessageHandler, which resolves
 * a message handler factory from the service locator.
 */
using System;
using System.Net.Http;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;

namespace Brirolin.Shared.Data.Http
{
    public class HttpClientProvider : IHttpClientProvider
    {
        private readonly Lazy<HttpClient> _janRainClient;
        private readonly Lazy<HttpClient> _apiClient;
        private readonly Lazy<HttpClient> _remoteControlClient;

        public HttpClientProvider()
        {
            // A Lazy with default options runs each factory at most once, even when first calls
            // happen at the same time. It also caches any exception the factory throws.
            _janRainClient = new Lazy<HttpClient>(CreateJanRainClient);
            _apiClient = new Lazy<HttpClient>(CreateApiClient);
            _remoteControlClient = new Lazy<HttpClient>(CreateRemoteControlClient);
        }

        /// <summary>
        /// Creates an HTTP client using any platform suitable message handler that has
        /// been registered in the service container. In some cases this message handler
        /// may not exist (i.e. iOS) and will be created with the framework
        /// standard message handler.
        /// </summary>
        /// <returns>The client using platform message handler.</returns>
        private HttpClient CreateClientUsingPlatformMessageHandler()
        {
            // Resolved when a client is created, so the handler factory must be registered in the
            // container before the first Get call.
            var platformMessageHandler = ServiceLocator.Container.Resolve<IMessageHandlerFactory>().Create();
            return platformMessageHandler != null
                ? new HttpClient(platformMessageHandler)
                : new HttpClient();
        }

        private HttpClient CreateJanRainClient()
        {
            var janRainClient = CreateClientUsingPlatformMessageHandler();
            janRainClient.DefaultRequestHeaders.Add("Cache-Control", "no-cache");
            janRainClient.Timeout = TimeSpan.FromSeconds(30);
            return janRainClient;
        }

        private HttpClient CreateApiClient()
        {
            var apiClient = CreateClientUsingPlatformMessageHandler();
            var apiUserAgentProvider = ServiceLocator.Container.Resolve<IApiUserAgentProvider>();
            // TryAddWithoutValidation accepts a User-Agent value that strict header parsing might
            // reject. If it is refused, the method throws, and through the Lazy every later
            // GetApiClient call rethrows that exception.
            if (!apiClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", apiUserAgentProvider.Get()))
            {
                throw new Exception("Unable to add User-Agent header.");
            }

            apiClient.Timeout = TimeSpan.FromSeconds(30);
            return apiClient;
        }

        private HttpClient CreateRemoteControlClient()
        {
            var remoteControlClient = CreateClientUsingPlatformMessageHandler();
            remoteControlClient.DefaultRequestHeaders.Add("User-Agent", "CynotixRemoteControlClient");
            // Remote-control requests get a 10-second timeout, shorter than the 30 seconds used by
            // the other two clients.
            remoteControlClient.Timeout = TimeSpan.FromSeconds(10);
            return remoteControlClient;
        }

        public HttpClient GetJanRainClient()
        {
            return _janRainClient.Value;
        }

        public HttpClient GetApiClient()
        {
            return _apiClient.Value;
        }

        public HttpClient GetRemoteControlClient()
        {
            return _remoteControlClient.Value;
        }
    }
}
