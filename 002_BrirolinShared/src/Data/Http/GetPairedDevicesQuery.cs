/*
 * Fetches the list of paired devices from the remote-record service and returns the parsed
 * response, or null on any failure. The public Execute runs a retry loop around the private
 * Execute. The private Execute builds the URI from the auth file's RemoteRecord path and the
 * current access token, POSTs it with the shared API client and deserializes the JSON body. A
 * response code of 11 or 12 makes the loop refresh the access token once and repeat the request.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class GetPairedDevicesQuery : BaseRemoteRecordOperation, IGetPairedDevicesQuery
    {
        /// <summary>
        /// Path segment that selects the JSON form of the endpoint; it sits between the base path
        /// and the operation name in the URI.
        /// </summary>
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public GetPairedDevicesQuery(
            IAuthRepository authRepository,
            IHttpClientProvider clientProvider,
            INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask,
            IStopWatchFactory stopWatchFactory,
            IJanRainClient authenticationClient) : base(authenticationClient)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        /// <summary>
        /// Makes at most two requests. Trace: the first response has code 12, so attempts (1) is
        /// not above 1; it becomes 2 and the token is refreshed. If the second response again has
        /// code 11 or 12, attempts is 2 and null is returned. A null result, code -1, a false
        /// Status or a failed refresh also give null.
        /// </summary>
        public async Task<GetPairedDevicesResponse> Execute()
        {
            var attempts = 1;
            while (true)
            {
                // AccessToken is read on each pass, so a retry after RefreshAccessToken sends the
                // new token.
                var result = await Execute(_authenticationClient.AccessToken).ConfigureAwait(false);
                if (result == null || result.Code == -1)
                {
                    return null;
                }
                if (result.Code != 11 && result.Code != 12)
                {
                    if (!result.Status)
                    {
                        return null;
                    }
                    return result;
                }
                if (attempts > 1)
                {
                    return null;
                }
                attempts++;
                if (!await RefreshAccessToken().ConfigureAwait(false))
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns null without any network call when the auth file has no RemoteRecord path. The
        /// token travels as a query parameter and the POST has no body.
        /// </summary>
        private async Task<GetPairedDevicesResponse> Execute(string authToken)
        {
            var authFilePath = _authRepository.AuthFile.Paths.RemoteRecord;
            if (string.IsNullOrEmpty(authFilePath))
            {
                return null;
            }
            var uri = $"{authFilePath}/{Format}/getpaireddevices?auth={authToken}";
            // The nested scopes end background work, the activity indicator and the timing when
            // the method leaves, including through the early returns and the catch.
            using (_backgroundableTask.Start())
            {
                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(GetPairedDevicesQuery)))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetApiClient().PostAsync(uri, null).ConfigureAwait(false))
                            {
                                // Any status other than 200 counts as failure, and the body is not
                                // read.
                                if (response.StatusCode != HttpStatusCode.OK)
                                {
                                    return null;
                                }

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    using (var streamReader = new System.IO.StreamReader(stream))
                                    {
                                        using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader))
                                        {
                                            var jsonSerializer = new JsonSerializer();
                                            return jsonSerializer.Deserialize<GetPairedDevicesResponse>(jsonTextReader);
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Network, timeout and JSON errors go to crash tracking and become
                            // null, which the retry loop then returns.
                            Crashes.TrackError(ex);
                            return null;
                        }
                    }
                }
            }
        }
    }
}
