/*
 * LoadChannelListType1 builds the channel-list URL from the auth file's ChList base and the stored
 * region, then loads it through a CachedLoaderService. The loader has this service as its owner,
 * so replies are cached in this service's Datastore under the URL and reused until their max-age
 * passes.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using System.Threading.Tasks;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Loads the region's channel list (genres with their channels) through the response cache.
    /// </summary>
    public class SrvListService : BaseCachedService, ISrvList
    {
        private const string Format = "json";

        private readonly IAuthRepository _authRepository;
        private readonly IDatastore<Models.Settings> _settings;
        private readonly CachedLoaderService<ChannelListResponse> _channelListLoader;

        public SrvListService(IDatastore<ApiResponse> datastore, IHttpRequestService httpService, IAuthRepository authRepository, IDatastore<Models.Settings> settings)
            : base(datastore)
        {
            _authRepository = authRepository;
            _settings = settings;
            // Passing this gives the loader this service's Datastore and Time provider.
            _channelListLoader = new CachedLoaderService<ChannelListResponse>(this, httpService);
        }

        /// <summary>
        /// For example ".../channels/json/chlist/280/50" for the default region.
        /// </summary>
        public Task<ChannelListResponse> LoadChannelListType1()
        {
            var chListUrl = _authRepository.AuthFile.Paths.ChList;
            var region = _settings.RetrieveData().Region;
            // The region ids are part of the URL, so each region gets its own cache entry.
            var url = $"{chListUrl}/channels/{Format}/chlist/{region.BatId}/{region.RegionId}";
            // The cached loader returns null for a non-2xx reply.
            return _channelListLoader.Load(url);
        }
    }
}
