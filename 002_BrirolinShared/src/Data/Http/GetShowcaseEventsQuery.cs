/*
 * Downloads showcase events for the current region and returns the parsed response, or null on any
 * failure. Execute builds the URI from the auth file's Regional path and the BatId and RegionId of
 * the region from the region manager. It then sends a GET with the shared API client inside
 * background-task, activity-indicator and timing scopes. It sends no access token and makes a
 * single attempt.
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
    public class GetShowcaseEventsQuery : IGetShowcaseEventsQuery
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IRegionManager _regionManager;

        public GetShowcaseEventsQuery(
            IAuthRepository authRepository,
            IHttpClientProvider clientProvider,
            INetworkActivityIndicator activityIndicator,
            IBackgroundableTask backgroundableTask,
            IStopWatchFactory stopWatchFactory,
            IRegionManager regionManager)
        {
            _authRepository = authRepository;
            _clientProvider = clientProvider;
            _activityIndicator = activityIndicator;
            _backgroundableTask = backgroundableTask;
            _stopWatchFactory = stopWatchFactory;
            _regionManager = regionManager;
        }

        public async Task<ShowcaseResponse> Execute()
        {
            // A missing Regional path returns null before the region is read or any scope is
            // started.
            var authFilePath = _authRepository.AuthFile.Paths.Regional;
            if (string.IsNullOrEmpty(authFilePath))
            {
                return null;
            }
            // GetRegion is called on each execution, so a region change takes effect on the next
            // request. Its BatId and RegionId become the last two path segments.
            var region = _regionManager.GetRegion();
            var uri = $"{authFilePath}/sc/{Format}/{region.BatId}/{region.RegionId}";
            using (_backgroundableTask.Start())
            {
                using (_activityIndicator.Start())
                {
                    using (_stopWatchFactory.Start(nameof(GetShowcaseEventsQuery)))
                    {
                        try
                        {
                            using (var response = await _clientProvider.GetApiClient().GetAsync(uri).ConfigureAwait(false))
                            {
                                // Only 200 is accepted; other statuses return null without reading
                                // the body.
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
                                            // The body is streamed into the serializer rather than
                                            // loaded into a string first.
                                            return jsonSerializer.Deserialize<ShowcaseResponse>(jsonTextReader);
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Request errors, timeouts and malformed JSON go to crash tracking and
                            // reach the caller as null.
                            Crashes.TrackError(ex);
                            return null;
                        }
                    }
                }
            }
        }
    }
}
