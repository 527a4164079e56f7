/*
 * Marks a device as the user's default on the remote-record service by POSTing the device id and
 * the current access token in the query string. The public Execute allows at most two attempts. On
 * Code 11 or 12 it calls the inherited RefreshAccessToken and, if that succeeds, retries with
 * _authenticationClient.AccessToken read again. Any other code returns the reply's Status. False
 * is returned when the path is missing, the request fails, the status is not OK, Code is -1, the
 * refresh fails, or the retry still gets 11 or 12.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Http
{
    public class SetDefaultPairedDeviceCommand : BaseRemoteRecordOperation, ISetDefaultPairedDeviceCommand
    {
        private const string Format = "json";
        
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public SetDefaultPairedDeviceCommand(IAuthRepository authRepository, IHttpClientProvider clientProvider,
                                             INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask,
                                             IStopWatchFactory stopWatchFactory, IJanRainClient authenticationClient): base(authenticationClient)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task<bool> Execute(string deviceId)
        {
            // Two attempts allow exactly one refresh followed by one retry.
            const int maxAttempts = 2;
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                // The token is read inside the loop so the retry uses whatever token the client
                // holds after RefreshAccessToken.
                var authToken = _authenticationClient.AccessToken;

                var result = await Execute(deviceId, authToken).ConfigureAwait(false);
                
                // Null from the inner call covers a missing RemoteRecord path, a non-200 status,
                // an empty body and any exception, and all of them end as false.
                if (result == null)
                {
                    return false;
                }
    
                if (result.Code == -1)
                {
                    return false;
                }
    
                // Only codes 11 and 12 lead to a refresh. If they come back on the second attempt
                // the method returns false rather than refreshing again.
                if (result.Code == 11 || result.Code == 12)
                {
                    if (attempt > 1)
                    {
                        return false;
                    }

                    if (!await RefreshAccessToken().ConfigureAwait(false))
                    {
                        return false;
                    }
                    
                    continue;
                }
                
                // For any other code, including 0, the Status the service reported is returned as
                // is.
                return result.Status;
            }
            
            return false;
        }

        private async Task<SetDefaultPairedDeviceResult> Execute(string deviceId, string authToken)
        {
            var remoteRecord = _authRepository.AuthFile.Paths.RemoteRecord;
            if (string.IsNullOrEmpty(remoteRecord)) { return null; }
                
            // The device id and token are joined into the query string without escaping, so both
            // must already be URL-safe.
            var uri = remoteRecord + "/" + Format + "/setdefaultuserdevice" + "?deviceid=" + deviceId + "&auth=" + authToken;
            
            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start(nameof(SetDefaultPairedDeviceCommand)))
            {
                try
                {
                    // The POST is sent with no content; all inputs travel in the query string.
                    using (HttpResponseMessage response = await _clientProvider.GetApiClient().PostAsync(uri, null).ConfigureAwait(false))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            return null;
                        }

                        using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (StreamReader sr = new StreamReader(stream))
                        using (JsonTextReader jReader = new JsonTextReader(sr))
                        {
                            var serializer = new JsonSerializer();
                            // An empty body deserializes to null, which the caller treats the same
                            // as a failed request.
                            return serializer.Deserialize<SetDefaultPairedDeviceResult>(jReader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);

                    return null;
                }
            }
        }
    }
}
