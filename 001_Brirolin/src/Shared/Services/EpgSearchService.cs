/*
 * Both public methods share one private Search and differ only in the operation path segment. The
 * URL is built from the auth file's search base, fixed format and direction segments, the stored
 * region's ids and the encoded query. The request goes through the plain Get, which yields null
 * for a non-2xx status.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Searches the guide of the user's region, in full or as autocomplete. A blank query, a
    /// failed request or a bad reply gives an empty result.
    /// </summary>
    public class EpgSearchService : IEpgSearchService
    {
        private const string Format = "json";
        private const string Direction = "both";

        private readonly IHttpRequestService _httpService;
        private readonly IAuthRepository _authRepository;
        private readonly IDatastore<Models.Settings> _settings;

        public EpgSearchService(IHttpRequestService httpService, IAuthRepository authRepository, IDatastore<Models.Settings> settings)
        {
            _httpService = httpService;
            _authRepository = authRepository;
            _settings = settings;
        }

        public Task<Events> AutoCompleteSearch(string query)
        {
            return Search("search_autocomp", query);
        }

        public Task<Events> Search(string query)
        {
            return Search("search", query);
        }

        private async Task<Events> Search(string operation, string query)
        {
            // A missing auth file or path set gives a null base here, which returns the empty
            // result.
            var epgSearch = _authRepository.AuthFile?.Paths?.EpgSearch;
            if (string.IsNullOrEmpty(epgSearch) || string.IsNullOrWhiteSpace(query))
                return new Events();

            // Read on each search, so a region change applies to the next query.
            var region = _settings.RetrieveData().Region;
            // Spaces and slashes become "%20" so the query stays one path segment.
            var encoded = query.Trim().Replace("/", "%20").Replace(" ", "%20");
            // Example: {base}/json/search/both/{BatId}/{RegionId}/news%20sport.
            var url = $"{epgSearch}/{Format}/{operation}/{Direction}/{region.BatId}/{region.RegionId}/{encoded}";
            try
            {
                var body = await _httpService.Get(url).ConfigureAwait(false);
                // A null body from a non-2xx status gives empty Events, and so does a JSON literal
                // null.
                return (body == null ? null : JsonConvert.DeserializeObject<Events>(body)) ?? new Events();
            }
            catch (Exception)
            {
                // Catches request failures and JSON parse errors alike.
                return new Events();
            }
        }
    }
}
