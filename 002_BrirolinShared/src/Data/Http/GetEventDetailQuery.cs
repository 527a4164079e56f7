/*
 * Looks up the full detail of a single programme event for a channel id and event id in the user's
 * region. Execute builds the URL from the EPG "about" base path and the region's BatId and
 * RegionId. It sends a GET through the shared API client inside background, activity and timing
 * scopes, and returns the first event of the deserialized reply. Missing configuration, a non-200
 * status, an empty reply and any exception all give null.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public class GetEventDetailQuery : IGetEventDetailQuery
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IHttpClientProvider _clientProvider;
        private readonly INetworkActivityIndicator _activityIndicator;
        private readonly IBackgroundableTask _backgroundableTask;
        private readonly IStopWatchFactory _stopWatchFactory;
        private readonly IRegionManager _regionManager;

        public GetEventDetailQuery(IAuthRepository authRepository,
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

        public async Task<Event> Execute(int svcId, int evtId)
        {
            try
            {
                // AuthFile is not null-checked here. If it or its Paths is null, the
                // NullReferenceException lands in the catch below, which reports it and returns
                // null.
                var epgPath = _authRepository.AuthFile.Paths.EpgAbout;
                if (string.IsNullOrEmpty(epgPath))
                    return null;

                var region = _regionManager.GetRegion();
                // For svcId 101 and evtId 5, the path ends in
                // /json/about/{BatId}/{RegionId}/101/5. A null region throws here and is handled
                // by the catch.
                var url = $"{epgPath}/{Format}/about/{region.BatId}/{region.RegionId}/{svcId}/{evtId}";

                // Declared outside the scopes so the value is returned only after every using
                // block has been disposed.
                Event result = null;
                using (_backgroundableTask.Start())
                {
                    using (_activityIndicator.Start())
                    {
                        using (_stopWatchFactory.Start(nameof(GetEventDetailQuery), "channel:{0} event:{1}", svcId, evtId))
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
                                    var epg = reader.Deserialize<Models.Events>(jsonTextReader);
                                    // Null-conditional access gives null when the reply is JSON
                                    // null, has no event array, or has an empty array. Only the
                                    // first element is used.
                                    result = epg?.@event?.FirstOrDefault();
                                }
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            return null;
        }
    }
}
