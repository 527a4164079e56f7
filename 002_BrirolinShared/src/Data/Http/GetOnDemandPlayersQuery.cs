/*
 * Fetches the regional list of on-demand players available to the user. Execute builds the URL
 * from the Regional base path and the region's BatId and RegionId, and requests it inside
 * background, activity and timing scopes. It returns the player list from the deserialized reply.
 * Only the HTTP request and the parsing sit inside the try block, so errors there become a
 * reported null. Errors while reading configuration or the region instead surface through the
 * returned task.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public class GetOnDemandPlayersQuery : IGetOnDemandPlayersQuery
    {
        private const string Format = "json";
        private const string GenreAdult = "Adult";
        
        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IRegionManager _regionManager;

        public GetOnDemandPlayersQuery(IAuthRepository authRepository,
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


        public async Task<List<Player>> Execute()
        {
            // Because the method is async, a null AuthFile or Paths here faults the returned Task.
            // It is not reported and converted to null as in the other queries.
            var playerPath = _authRepository.AuthFile.Paths.Regional;
            if (string.IsNullOrEmpty(playerPath))
                return null;

            var region = _regionManager.GetRegion();
            // The format segment follows the od segment, giving P/od/json/{BatId}/{RegionId}.
            var url = $"{playerPath}/od/{Format}/{region.BatId}/{region.RegionId}";

            using (_backgroundableTask.Start())
            {
                using (_activityIndicator.Start())
                {
                    // The stopwatch label carries the bat and region ids, taken from the same
                    // region object used to build the URL.
                    using (_stopWatchFactory.Start(nameof(GetOnDemandPlayersQuery), "bat:{0}, region:{1}", region.BatId, region.RegionId))
                    {
                        // The try sits inside the scopes, so the scopes are disposed only after
                        // the catch has reported any exception.
                        try
                        {
                            using (var response = await _clientProvider.GetApiClient().GetAsync(url).ConfigureAwait(false))
                            {
                                if (response.StatusCode != HttpStatusCode.OK)
                                    return null;

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                using (var streamReader = new System.IO.StreamReader(stream))
                                using (var jsonTextReader = new JsonTextReader(streamReader))
                                {
                                    var reader = new JsonSerializer();
                                    var playerResponse = reader.Deserialize<PlayerResponse>(jsonTextReader);
                                    // A JSON null body or a missing player list gives null, the
                                    // same result as a non-200 status.
                                    return playerResponse?.player;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                            return null;
                        }
                    }
                }
            }
        }
    }
}
