/*
 * Downloads now-and-next programme data for every channel in the user's region in one request.
 * Execute builds the URL from the Epg base path plus the region's BatId and RegionId, and runs the
 * GET inside background, activity and timing scopes. It deserializes the whole body into a
 * Channels object and returns it unchanged. Missing configuration, a non-200 status and any
 * exception all produce null.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public class GetNowNextQuery : IGetNowNextQuery
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IRegionManager _regionManager;

        public GetNowNextQuery(IAuthRepository authRepository,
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

        public async Task<Channels> Execute()
        {
            try
            {
                // AuthFile is read without a null check, so a missing auth file ends in the catch,
                // where it is reported and returned as null.
                var epgPath = _authRepository.AuthFile.Paths.Epg;
                if (string.IsNullOrEmpty(epgPath))
                    return null;

                var region = _regionManager.GetRegion();
                // The "json" segment is written literally, so the Format constant does not affect
                // this URL. The result is P/json/nownextall/{BatId}/{RegionId}.
                var url = $"{epgPath}/json/nownextall/{region.BatId}/{region.RegionId}";

                // Held outside the scopes so it is returned only after they are disposed. A JSON
                // null body leaves it null.
                Channels result = null;
                using (_backgroundableTask.Start())
                {
                    using (_activityIndicator.Start())
                    {
                        using (_stopWatchFactory.Start(nameof(GetNowNextQuery)))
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
                                    result = reader.Deserialize<Channels>(jsonTextReader);
                                }
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                // Network, parsing and configuration exceptions are all reported to App Center and
                // mapped to null.
                Crashes.TrackError(e);
                return null;
            }
        }
    }
}
