/*
 * Past-search history: list the saved rows, save a search key, and clear them all, each
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;

namespace Brirolin.Shared.Services
{
    public interface ISearchService
    {
        Task<List<SearchRow>> GetPastSearchesAsync();
        Task SavePastSearch(string key);
        Task ClearAllPastAsync();
    }
}
