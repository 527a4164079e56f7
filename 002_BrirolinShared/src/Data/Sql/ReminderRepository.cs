/*
 * Reads and writes reminder rows and series rows through the connection the provider hands out,
 * fetched again on each call. Single reminders are keyed by their string Id but looked up by event
 * and service id, while series rows are looked up by name and channel. Get_Sync runs the same
 * lookup as Get, but blocking, under the connection's lock.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// Stores single reminders by id and series reminders by name and channel.
    /// </summary>
    public class ReminderRepository : IReminderRepository
    {
        private readonly ISqliteConnectionProvider _connectionProvider;

        public ReminderRepository(ISqliteConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        public Task AddOrUpdate(ReminderRow reminder)
        {
            // InsertOrReplace keys on Id, so saving a reminder again with the same Id overwrites
            // every column of the stored row.
            return _connectionProvider.Get().InsertOrReplaceAsync(reminder);
        }

        public Task<ReminderRow> Get(int evtId, int svcId)
        {
            // Returns null when no row has both ids.
            return _connectionProvider.Get()
                .Table<ReminderRow>().Where(r => r.EvtId == evtId && r.SvcId == svcId).FirstOrDefaultAsync();
        }

        public Task<ReminderSeriesRow> GetSeries(string evtName, int svcId)
        {
            return _connectionProvider.Get()
                .Table<ReminderSeriesRow>().Where(r => r.Name == evtName && r.ChannelId == svcId).FirstOrDefaultAsync();
        }

        public ReminderRow Get_Sync(int evtId, int svcId)
        {
            var connection = _connectionProvider.Get().GetConnection();
            // Holding the lock keeps this synchronous query from running on the connection at the
            // same time as its queued async work.
            using (connection.Lock())
            {
                return connection.Table<ReminderRow>().Where(r => r.EvtId == evtId && r.SvcId == svcId).FirstOrDefault();
            }
        }

        public Task<List<ReminderRow>> Get()
        {
            return _connectionProvider.Get().Table<ReminderRow>().ToListAsync();
        }

        public Task Delete(string id)
        {
            // Deletes by primary key, which is the reminder's Id; an unknown id deletes nothing.
            return _connectionProvider.Get().DeleteAsync<ReminderRow>(id);
        }

        public Task Clear()
        {
            return _connectionProvider.Get().RunInTransactionAsync(c =>
            {
                // Both tables are emptied in one transaction, so a failure in either one leaves
                // both as they were.
                c.DeleteAll<ReminderRow>();
                c.DeleteAll<ReminderSeriesRow>();
            });
        }

        /// <summary>
        /// A series already stored for the same name and channel is kept as it is.
        /// </summary>
        public async Task AddSeries(ReminderSeriesRow reminderSeriesRow)
        {
            var existing = await GetSeries(reminderSeriesRow.Name, reminderSeriesRow.ChannelId).ConfigureAwait(false);
            if (existing == null)
            {
                await _connectionProvider.Get().InsertAsync(reminderSeriesRow).ConfigureAwait(false);
            }
        }

        public Task DeleteSeries(string name, int channelId)
        {
            return _connectionProvider.Get()
                .Table<ReminderSeriesRow>().DeleteAsync(r => r.Name == name && r.ChannelId == channelId);
        }
    }
}
