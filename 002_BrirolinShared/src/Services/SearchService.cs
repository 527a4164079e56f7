/*
 * Saves search terms as rows keyed by the trimmed term, each with the time it was last searched.
 * Reads back at most MaxPastSearches of them, newest first. Each save deletes the rows beyond that
 * count, so after any save at most ten terms remain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Keeps the most recent distinct search terms, newest first.
    /// </summary>
    public class SearchService : ISearchService
    {
        private const int MaxPastSearches = 10;

        private readonly ISqliteConnectionProvider _connectionProvider;
        private readonly ITimeProvider _time;

        public SearchService(ISqliteConnectionProvider connectionProvider, ITimeProvider time)
        {
            _connectionProvider = connectionProvider;
            _time = time;
        }

        public Task<List<SearchRow>> GetPastSearchesAsync()
        {
            return _connectionProvider.Get()
                .Table<SearchRow>().OrderByDescending(s => s.SearchedAtUtc).Take(MaxPastSearches).ToListAsync();
        }

        /// <summary>
        /// Searching a term again moves it to the top; terms beyond the limit are dropped.
        /// </summary>
        public async Task SavePastSearch(string key)
        {
            // Trimming makes " news " and "news" one key. Null, empty or blank input stores
            // nothing.
            var term = key?.Trim();
            if (string.IsNullOrEmpty(term))
                return;

            var connection = _connectionProvider.Get();
            await connection.InsertOrReplaceAsync(new SearchRow { Key = term, SearchedAtUtc = _time.UtcNow }).ConfigureAwait(false);

            // Example: with ten terms stored, saving an eleventh leaves eleven rows. Skipping the
            // newest ten selects the oldest one, which is then deleted.
            var old = await connection.Table<SearchRow>().OrderByDescending(s => s.SearchedAtUtc)
                .Skip(MaxPastSearches).ToListAsync().ConfigureAwait(false);
            foreach (var row in old)
            {
                await connection.DeleteAsync(row).ConfigureAwait(false);
            }
        }

        public Task ClearAllPastAsync()
        {
            return _connectionProvider.Get().DeleteAllAsync<SearchRow>();
        }
    }
}
