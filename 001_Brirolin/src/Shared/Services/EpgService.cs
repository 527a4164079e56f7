/*
 * Builds guide URLs from the Epg and EpgAbout base paths in the auth file and fetches them through
 * one of two CachedLoaderService instances. Two of the three calls also read the region from
 * stored settings. Both loaders are given this service and the HTTP service. Setting Time pushes
 * the same clock to the base class and to both loaders.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Services
{
    public class EpgService : BaseCachedService, IEpgService, IEpgAboutService
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IDatastore<Models.Settings> _settings;

        private readonly CachedLoaderService<Channels> _channelsLoader;
        private readonly CachedLoaderService<Events> _eventsLoader;

        internal new Models.TimeProvider Time
        {
            get => base.Time;
            set
            {
                base.Time = value;
                _channelsLoader.Time = value;
                _eventsLoader.Time = value;
            }
        }

        public EpgService(IDatastore<ApiResponse> datastore, IHttpRequestService httpService, IAuthRepository authRepository, IDatastore<Models.Settings> settings)
            : base(datastore)
        {
            _authRepository = authRepository;
            _settings = settings;

            _channelsLoader = new CachedLoaderService<Channels>(this, httpService);
            _eventsLoader = new CachedLoaderService<Events>(this, httpService);
        }

        public async Task<Channels> GetNowNextAll()
        {
            var epgUrl = _authRepository.AuthFile.Paths.Epg;
            // Assumes stored settings hold a region; a null Region makes the URL line below throw.
            var region = _settings.RetrieveData().Region;
            // For example, with Ralsatix's forced region this URL ends in "/json/nownextall/280/1".
            var url = $"{epgUrl}/json/nownextall/{region.BatId}/{region.RegionId}";
            // The path uses a literal "json" rather than Format, so changing Format does not reach
            // this URL. True is passed where GetDayList forwards its dontLoadFromCache flag.
            return await _channelsLoader.Load(url, true);
        }
        public async Task<Events> GetDayList(int channelNumber, int dayOffset, bool dontLoadFromCache = false)
        {
            var epgUrl = _authRepository.AuthFile.Paths.Epg;
            // For example, channel 101 with dayOffset 2 gives "{Epg path}/json/daylist/101/2". No
            // region is used, so this call does not read settings.
            var url = $"{epgUrl}/{Format}/daylist/{channelNumber}/{dayOffset}";

            return await _eventsLoader.Load(url, dontLoadFromCache);
        }

        public async Task<Events> LoadEventDetail(int channelNumber, int eventId)
        {
            var epgAboutUrl = _authRepository.AuthFile.Paths.EpgAbout;
            var region = _settings.RetrieveData().Region;
            var url = $"{epgAboutUrl}/{Format}/about/{region.BatId}/{region.RegionId}/{channelNumber}/{eventId}";

            // Leaves the cache flag at Load's default, unlike the two calls above.
            return await _eventsLoader.Load(url);
        }
    }
}
