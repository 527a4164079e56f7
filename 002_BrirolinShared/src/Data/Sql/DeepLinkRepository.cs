/*
 * Stores deep-link players and per-channel deep links in SQLite and answers lookups by app or by
 * channel. Links are told apart by their Action string, so one channel can hold both an
 * episode-info row and a simulcast row. The channel-set methods return HashSets for quick
 * membership checks. Both tables are refreshed only as a whole, by deleting every row and
 * inserting the new list inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class DeepLinkRepository : IDeepLinkRepository
    {
        private readonly ISqliteConnectionProvider _connectionProvider;

        public DeepLinkRepository(ISqliteConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        #region Player

        public Task<List<DeepLinkPlayerRow>> GetPlayers()
        {
            return _connectionProvider.Get()
                .Table<DeepLinkPlayerRow>().OrderBy(p => p.SortIndex).ToListAsync();
        }

        public List<DeepLinkPlayerRow> GetPlayersSync()
        {
            var connection = _connectionProvider.Get().GetConnection();
            // The lock keeps this synchronous read from overlapping async queries on the same
            // connection.
            using (connection.Lock())
            {
                return connection.Table<DeepLinkPlayerRow>().OrderBy(p => p.SortIndex).ToList();
            }
        }

        public Task<DeepLinkPlayerRow> GetPlayer(string appId)
        {
            // Completes with null when no player has this AppId.
            return _connectionProvider.Get()
                .Table<DeepLinkPlayerRow>().Where(d => d.AppId == appId).FirstOrDefaultAsync();
        }

        #endregion Player

        #region Links

        public Task<DeepLinkRow> GetEpisode(int svcId)
        {
            // ChannelId is indexed but not unique, and no order is applied, so when a channel has
            // several episode-info rows, whichever one SQLite returns first is used.
            return _connectionProvider.Get()
                .Table<DeepLinkRow>().Where(d => d.ChannelId == svcId && d.Action == DeepLinkRow.ActionEpisodeInfo).FirstOrDefaultAsync();
        }

        public async Task<HashSet<int>> GetEpisodeChannels()
        {
            var rows = await _connectionProvider.Get()
                .Table<DeepLinkRow>().Where(d => d.Action == DeepLinkRow.ActionEpisodeInfo).ToListAsync().ConfigureAwait(false);
            // Duplicate channel IDs collapse, so each channel with at least one episode-info link
            // appears once.
            return new HashSet<int>(rows.Select(l => l.ChannelId));
        }

        public Task<DeepLinkRow> GetSimulcast(int svcId)
        {
            return _connectionProvider.Get()
                .Table<DeepLinkRow>().Where(d => d.ChannelId == svcId && d.Action == DeepLinkRow.ActionSimulcast).FirstOrDefaultAsync();
        }

        public async Task<HashSet<int>> GetSimulcastChannels()
        {
            var rows = await _connectionProvider.Get()
                .Table<DeepLinkRow>().Where(d => d.Action == DeepLinkRow.ActionSimulcast).ToListAsync().ConfigureAwait(false);
            return new HashSet<int>(rows.Select(l => l.ChannelId));
        }

        public Task Replace(IList<DeepLinkRow> links)
        {
            var connection = _connectionProvider.Get();
            return connection.RunInTransactionAsync(c =>
            {
                c.DeleteAll<DeepLinkRow>();
                // False because the insert already runs inside the enclosing transaction.
                c.InsertAll(links, false);
            });
        }

        #endregion Links

        #region Sqlite

        public Task Replace(IList<DeepLinkPlayerRow> players)
        {
            return _connectionProvider.Get().RunInTransactionAsync(c =>
            {
                c.DeleteAll<DeepLinkPlayerRow>();
                c.InsertAll(players, false);
            });
        }

        public Task Clear()
        {
            var connection = _connectionProvider.Get();
            // Only link rows are removed; player rows stay.
            return connection.DeleteAllAsync<DeepLinkRow>();
        }

        #endregion Sqlite

        public async Task<bool> UpdatePlayerAsync(DeepLinkPlayerRow playerRow)
        {
            var rowsCount = await _connectionProvider.Get().UpdateAsync(playerRow);
            // Matches on the AppId primary key; false when no stored player has it.
            return rowsCount == 1;
        }
    }
}
