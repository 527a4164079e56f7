/*
 * Reads and rewrites the channel and genre tables through a shared SQLite connection, using
 * ISettingsService to decide whether rows in the Adult genre are returned. Async methods query the
 * connection directly. The Sync variants take the connection lock, run the same query
 * synchronously, and then apply the same filter. Replace swaps both tables in one transaction, but
 * first carries each channel's stored LastSync across, so a channel refresh keeps its sync state.
 * IsUpToDateById reads that LastSync to decide whether a channel was synced in today's
 * 04:00-to-04:00 window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Interfaces;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class ChannelRepository : IChannelRepository
    {
        private const string GenreAdult = "Adult";
        private readonly ISqliteConnectionProvider _connectionProvider;
        private readonly ISettingsService _settingsService;

        public ChannelRepository(ISqliteConnectionProvider connectionProvider, ISettingsService settingsService)
        {
            _connectionProvider = connectionProvider;
            _settingsService = settingsService;
        }

        public Task<List<ChannelRow>> GetAll()
        {
            return _connectionProvider.Get()
                .Table<ChannelRow>().ToListAsync();
        }

        public async Task<List<ChannelRow>> GetFiltered()
        {
            var rows = await _connectionProvider.Get()
                .Table<ChannelRow>().ToListAsync().ConfigureAwait(false);

            // Only an explicit true shows adult rows; any other value from ReadBool falls through
            // to the filter below.
            var showAdults = _settingsService.ReadBool("ShowAdultChannels");
            if (showAdults == true)
                return rows;

            // The match is ordinal and exact, so a genre spelled "adult", one with extra spaces,
            // and a null genre are all kept.
            return rows.Where(c => !string.Equals(c.Genre, GenreAdult, StringComparison.Ordinal)).ToList();
        }

        public List<ChannelRow> GetFilteredSync()
        {
            List<ChannelRow> rows = null;
            var connection = _connectionProvider.Get().GetConnection();
            // Holding the lock keeps this synchronous read from overlapping async work on the same
            // connection; the lock is released before filtering.
            using (connection.Lock())
            {
                rows = connection.Table<ChannelRow>().ToList();
            }

            var showAdults = _settingsService.ReadBool("ShowAdultChannels");
            if (showAdults == true)
                return rows;

            return rows.Where(c => !string.Equals(c.Genre, GenreAdult, StringComparison.Ordinal)).ToList();
        }

        public async Task<Dictionary<int, ChannelRow>> GetAllAsDictionary()
        {
            var rows = await _connectionProvider.Get()
                .Table<ChannelRow>().ToListAsync().ConfigureAwait(false);
            // Id is the primary key, so keys cannot repeat and ToDictionary does not hit
            // duplicates.
            return rows.ToDictionary(c => c.Id);
        }

        public Dictionary<int, ChannelRow> GetAllAsDictionarySync()
        {
            var connection = _connectionProvider.Get();
            List<ChannelRow> rows = null;

            var asyncConnection = connection.GetConnection();
            using (asyncConnection.Lock())
            {
                rows = asyncConnection.Table<ChannelRow>().ToList();
            }

            return rows.ToDictionary(c => c.Id);
        }

        public Task<ChannelRow> Get(int id)
        {
            // Completes with null when no channel has this Id.
            return _connectionProvider.Get()
                .Table<ChannelRow>().Where(d => d.Id == id).FirstOrDefaultAsync();
        }

        public async Task<List<GenreRow>> GetGenresFiltered()
        {
            var rows = await _connectionProvider.Get()
                .Table<GenreRow>().OrderBy(g => g.Sequence).ToListAsync().ConfigureAwait(false);

            var showAdults = _settingsService.ReadBool("ShowAdultChannels");
            if (showAdults == true)
                return rows;

            return rows.Where(c => !string.Equals(c.Name, GenreAdult, StringComparison.Ordinal)).ToList();
        }

        public List<GenreRow> GetGenresFilteredSync()
        {
            List<GenreRow> rows = null;
            var connection = _connectionProvider.Get().GetConnection();
            using (connection.Lock())
            {
                rows = connection.Table<GenreRow>().OrderBy(g => g.Sequence).ToList();
            }

            var showAdults = _settingsService.ReadBool("ShowAdultChannels");
            if (showAdults == true)
                return rows;

            return rows.Where(c => !string.Equals(c.Name, GenreAdult, StringComparison.Ordinal)).ToList();
        }

        public async Task Replace(List<ChannelRow> channels, List<GenreRow> genres)
        {
            var connection = _connectionProvider.Get();

            // Loaded before the transaction so stored LastSync values survive the delete below; a
            // new channel with no stored match gets null.
            var currentChannels = await GetAll();
            foreach (var channel in channels)
            {
                channel.LastSync = currentChannels.FirstOrDefault(x => x.Id == channel.Id)?.LastSync;
            }

            await connection.RunInTransactionAsync(c =>
            {
                c.DeleteAll<ChannelRow>();
                // False stops InsertAll from opening its own transaction, because it already runs
                // inside RunInTransactionAsync; a throw at any step rolls back the whole swap.
                c.InsertAll(channels, false);
                c.DeleteAll<GenreRow>();
                c.InsertAll(genres, false);
            });
        }

        public async Task<bool> Update(ChannelRow channel)
        {
            var rowsCount = await _connectionProvider.Get().UpdateAsync(channel);
            // UpdateAsync matches on the Id primary key, so false means no stored row had this Id.
            return rowsCount == 1;
        }

        public Task Clear()
        {
            var connection = _connectionProvider.Get();
            return connection.DeleteAllAsync<ChannelRow>();
        }
        
        public async Task<bool> IsUpToDateById(int channelId)
        {
            var channelInfo = await Get(channelId);
            if (channelInfo?.LastSync.HasValue != true)
                return false;

            // Both bounds are exclusive and tied to today. At 10:00, a sync at today 03:59 or at
            // tomorrow 04:00 counts as stale. At 02:00, a sync at 01:00 today is also stale,
            // because the window only opens at 04:00 today.
            return channelInfo.LastSync > DateTime.Today.AddHours(4) &&
                   channelInfo.LastSync < DateTime.Today.AddDays(1).AddHours(4);
        }
    }

    public class ChannelRow
    {
        [PrimaryKey] public int Id { get; set; }
        public string Name { get; set; }
        public int Lcn { get; set; }
        public string LogoUrl { get; set; }
        public bool IsTstv { get; set; }
        public string Genre { get; set; }
        /// <summary>
        /// Null means the channel's events have not been synced; EventRepository.SaveEvents stamps
        /// it.
        /// </summary>
        public DateTime? LastSync { get; set; }
        public bool LogoCached { get; set; }
    }
}
