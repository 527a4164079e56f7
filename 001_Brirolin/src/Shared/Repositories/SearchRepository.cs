/*
 * Both methods hand the query to the search service unchanged and unwrap its event list, turning a
 * null reply or null list into an empty list, so callers never get null.
 */
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Repositories
{
    /// <summary>
    /// FindEvents gives the quick autocomplete matches, LoadDetailedEvents the full search.
    /// </summary>
    public class SearchRepository : ISearchRepository
    {
        private readonly IEpgSearchService _searchService;

        public SearchRepository(IEpgSearchService searchService)
        {
            _searchService = searchService;
        }

        public async Task<List<Event>> FindEvents(string query)
        {
            var events = await _searchService.AutoCompleteSearch(query).ConfigureAwait(false);
            // The service already returns an empty Events on failure, so this mainly guards a null
            // event list.
            return events?.@event ?? new List<Event>();
        }

        public async Task<List<Event>> LoadDetailedEvents(string query)
        {
            var events = await _searchService.Search(query).ConfigureAwait(false);
            return events?.@event ?? new List<Event>();
        }
    }
}
