/*
 * Retrieves the list of genres for the user's region from the channel-list service. Execute
 * combines the ChList base path with the region's BatId and RegionId and performs a GET inside
 * background, activity and timing scopes. It then pulls the Genre list out of the deserialized
 * channel-list reply. Missing configuration, a non-200 status, missing fields and any exception
 * all yield null.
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
    public class GetGenresQuery : IGetGenresQuery
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IRegionManager _regionManager;

        public GetGenresQuery(IAuthRepository authRepository,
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


        public async Task<List<Genre>> Execute()
        {
            try
            {
                // A null AuthFile or Paths throws here, and the catch reports it and turns it into
                // null.
                var epgPath = _authRepository.AuthFile.Paths.ChList;
                if (string.IsNullOrEmpty(epgPath))
                    return null;

                var region = _regionManager.GetRegion();
                // Unlike the other queries, the format segment comes after a fixed "channels"
                // segment, giving P/channels/json/chlist/{BatId}/{RegionId}.
                var url = $"{epgPath}/channels/{Format}/chlist/{region.BatId}/{region.RegionId}";

                using (_backgroundableTask.Start())
                {
                    using (_activityIndicator.Start())
                    {
                        using (_stopWatchFactory.Start(nameof(GetGenresQuery)))
                        {
                            using (var response = await _clientProvider.GetApiClient().GetAsync(url).ConfigureAwait(false))
                            {
                                // Returning from inside the nested usings still disposes the
                                // response and all three scopes before the caller receives the
                                // result.
                                if (response.StatusCode != HttpStatusCode.OK)
                                    return null;

                                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                                using (var streamReader = new System.IO.StreamReader(stream))
                                using (var jsonTextReader = new JsonTextReader(streamReader))
                                {
                                    var reader = new JsonSerializer();
                                    var chList = reader.Deserialize<ChannelListResponse>(jsonTextReader);
                                    // Only the genre list is kept from the channel-list reply. A
                                    // missing regions object or Genre list gives null, which the
                                    // caller cannot tell apart from a failed request.
                                    return chList?.regions?.Genre;
                                }
                            }
                        }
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
