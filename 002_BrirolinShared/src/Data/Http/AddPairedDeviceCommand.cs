/*
 * Pairs a device with the account by posting a pairing code to the remote-record service and
 * returning the service's verdict. The public Execute loops over the private one, which builds the
 * URL from the auth file's RemoteRecord path and the current access token, posts it and streams
 * the JSON reply into an AddPairedDeviceResult. A malformed or expired token code triggers one
 * refresh and one retry. Every other failure ends as false.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public class AddPairedDeviceCommand : BaseRemoteRecordOperation, IAddPairedDeviceCommand
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public AddPairedDeviceCommand(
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

        public async Task<bool> Execute(string pairingCode)
        {
            int retryCount = 0;

            try
            {
                while (retryCount <= 1)
                {
                    // The retry count allows a single token refresh and retry.
                    var accessToken = _authenticationClient.AccessToken;
                    // The token is re-read on every pass, so the second pass uses whatever the
                    // authentication client holds after the refresh.
                    var pairedDeviceResult = await Execute(pairingCode, accessToken).ConfigureAwait(false);
                    // Null covers a missing RemoteRecord path, a non-OK HTTP status, an empty body
                    // or a caught exception. Code -1 is also an outright failure, with no retry.
                    if (pairedDeviceResult == null || pairedDeviceResult.Code == -1)
                    {
                        return false;
                    }

                    if (pairedDeviceResult.Code == MalformedAccessToken ||
                        pairedDeviceResult.Code == ExpiredAuthToken)
                    {
                        // The first token error makes retryCount 1, so the refresh runs and the
                        // loop repeats. A second token error makes it 2 and returns false.
                        if (++retryCount > 1 || retryCount < 0)
                        {
                            return false;
                        }

                        // A refresh that throws or hands back the unchanged token counts as
                        // failure, so the loop stops instead of resending the same token.
                        if (!await RefreshAccessToken().ConfigureAwait(false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Any other code passes on the server's Status flag, whether true or
                        // false.
                        return pairedDeviceResult.Status;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        private async Task<AddPairedDeviceResult> Execute(string pairingCode, string authToken)
        {
            // An empty or null RemoteRecord path gives null, which the caller maps to false.
            var recordUrl = _authRepository.AuthFile.Paths.RemoteRecord;

            if (string.IsNullOrEmpty(recordUrl))
            {
                return null;
            }

            // For a RemoteRecord path R, code 1234 and token T, this yields
            // R/json/pairaccount?pairingcode=1234&auth=T.
            var url = $"{recordUrl}/{Format}/pairaccount?pairingcode={pairingCode}&auth={authToken}";

            // The logged line leaves out the auth parameter, so the token does not reach console
            // output.
            Console.WriteLine($"{recordUrl}/{Format}/pairaccount?pairingcode={pairingCode}");

            // The three scopes are disposed in reverse order when the request ends, including on
            // the early returns inside. This way the background task, activity indicator and
            // class-named timer span the network call and the parsing.
            using (_backgroundableTask.Start())
            {
                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(AddPairedDeviceCommand)))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetApiClient().PostAsync(url, null).ConfigureAwait(false))
                            {
                                // Only 200 OK is parsed; any other status, including other 2xx
                                // codes, returns null.
                                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                                {
                                    return null;
                                }
                                
                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    using (var streamReader = new StreamReader(stream))
                                    {
                                        using (var jsonTextReader = new JsonTextReader(streamReader))
                                        {
                                            var jsonSerializer = new JsonSerializer();
                                            return jsonSerializer.Deserialize<AddPairedDeviceResult>(jsonTextReader);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // The exception is reported to App Center and swallowed; the null
                            // result makes the public Execute return false.
                            Crashes.TrackError(exception); return null;
                        }
                    }
                }
            }
        }
    }
}
