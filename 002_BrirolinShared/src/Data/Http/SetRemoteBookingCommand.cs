/*
 * Books a recording on a remote device by POSTing a JSON body to the remote-record service named
 * in the auth file. The public Execute calls the private overload with the current access token.
 * When the reply carries code 11 or 12, it refreshes the token and tries once more. Every failure
 * comes back to the caller as null: missing input or configuration, a non-OK status, an exception
 * or an unsuccessful reply. RpDataSender, RemoteBookingBody and SetRemoteBookingResult are the
 * request and reply shapes for JSON.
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
    
    public class SetRemoteBookingCommand : BaseRemoteRecordOperation, ISetRemoteBookingCommand
    {
        private const string Format = "json";
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;

        public SetRemoteBookingCommand(IAuthRepository authRepository, IHttpClientProvider clientProvider, INetworkActivityIndicator activityIndicator, IBackgroundableTask backgroundableTask, IStopWatchFactory stopWatchFactory, IJanRainClient authenticationClient) : base(authenticationClient)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
        }

        public async Task<SetRemoteBookingResult> Execute(Event programme, string deviceId, int svcId, bool recordSeries)
        {
            // retry starts at 1 and grows with each code 11 or 12. The second such code makes it
            // 3, above the limit of 2, so the request is sent at most twice.
            var retry = 1;

            do
            {
                // AccessToken is read again on every pass, so a retry uses the token stored by the
                // refresh.
                var result = await Execute(programme, deviceId, svcId, recordSeries, _authenticationClient.AccessToken).ConfigureAwait(false);
                // Code -1 ends with null without trying a refresh.
                if (result == null || result.Code == -1)
                {
                    return null;
                }
                
                if (result.Code == 11 || result.Code == 12)
                {
                    retry++;
                    if (retry > 2)
                    {
                        return null;
                    }

                    var refreshed = await RefreshAccessToken().ConfigureAwait(false);
                    // A failed refresh ends with null instead of retrying with the old token.
                    if (refreshed)
                    {
                        continue;
                    }

                    return null;
                }
                
                // Any other code reaches the caller only when Status is true.
                if (!result.Status)
                {
                    return null;
                }

                return result;

            } while (true);
        }
        
        

        private async Task<SetRemoteBookingResult> Execute(Event programme, string deviceId, int svcId, bool recordSeries, string authToken)
        {
            if (programme == null)
            {
                return null;
            }

            var configBaseUrl = _authRepository.AuthFile.Paths.RemoteRecord;
            if (string.IsNullOrEmpty(configBaseUrl))
            {
                // An empty RemoteRecord path returns null before anything is sent.
                return null;
            }

            // Example: configured path P, device D and token T give
            // P/json/rr/setremotebooking?deviceid=D&auth=T.
            var baseUrl = $"{configBaseUrl}/{Format}/rr/setremotebooking?deviceid={deviceId}&auth={authToken}";
            var post = new StringContent(JsonConvert.SerializeObject(GenerateBookingBody(programme, svcId, recordSeries)));
            // The three scopes cover the whole request. They are disposed in reverse order,
            // stopwatch first, after the response is read or an error is caught.
            using (_backgroundableTask.Start())
            using (_activityIndicator.Start())
            using (_stopWatchFactory.Start("SetRemoteBookingCommand"))
            {
                try
                {
                    using (var response = await _clientProvider.GetApiClient().PostAsync(baseUrl, post).ConfigureAwait(false))
                    {
                        // Only status 200 is read; any other status returns null without reading
                        // the body.
                        if (response.StatusCode != HttpStatusCode.OK)
                            return null;

                        using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            using (var sr = new System.IO.StreamReader(responseStream))
                            using (var jsonTextReader = new JsonTextReader(sr))
                            {
                                // The body is deserialized straight from the response stream.
                                var result = new JsonSerializer().Deserialize<SetRemoteBookingResult>(jsonTextReader);
                                return result;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the request or the parsing are reported to App Center
                    // Crashes and end in null.
                    Crashes.TrackError(ex);
                }
            }

            return null;
        }
        
        private static RemoteBookingBody  GenerateBookingBody(Event programme, int svcId, bool recordSeries)
        {
            var msgBody = new RemoteBookingBody();
            var repeat = recordSeries ? RpData.RepeatSeries : RpData.RepeatSingle;
            // The body always holds exactly one entry. ONID comes from the programme's id, SVCID
            // and EventID from its service and event ids, and Start from its start time.
            // ChannelNumber comes from the svcId argument rather than the programme.
            msgBody.RpData.Add(new RpDataSender()
            {
                ONID = programme.id,
                TSID = 1,
                Kind = 2,
                Action = 1,
                RsvType = 2, 
                SVCID = programme.svcId,
                EventID = programme.evtId,  
                Start = programme.startTime,
                ChannelNumber = svcId,
                Repeat = repeat
            });
            
            // Count equals the list length, 1 here, and is written to JSON as "count".
            msgBody.Count = msgBody.RpData.Count;
            return msgBody;
        }
    }
    /// <summary>
    /// Serialized with the property names as written; only RemoteBookingBody.Count carries a
    /// JsonProperty name.
    /// </summary>
    public class RpDataSender
    {
        public int Kind { get; set; }
        public int Action { get; set; }
        public int RsvType { get; set; }
        public int SVCID { get; set; }
        public int EventID { get; set; }
        public long Start { get; set; }
        public int ChannelNumber { get; set; }
        public int Repeat { get; set; }
        public int ONID { get; set; }
        public int TSID { get; set; }
    }
    public class RemoteBookingBody
    {
        public RemoteBookingBody()
        {
            RpData = new System.Collections.Generic.List<RpDataSender>();
        }
        [JsonProperty("count")]
        public int Count { get; set; }
        public System.Collections.Generic.List<RpDataSender> RpData { get; set; }
    }

    /// <summary>
    /// The retry loop checks Code, and Status must be true for a result to reach the caller.
    /// </summary>
    public class SetRemoteBookingResult
    {
        public bool Status { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
