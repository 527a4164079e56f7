/*
 * Keeps programme events in SQLite and uses ChannelRow.LastSync to track which channels have been
 * synced for the current broadcast day. SaveEvents upserts a batch of events and then stamps the
 * affected channels. ChannelsNeedsRefresh reads those stamps to list channels still to fetch.
 * DeleteOldEvents trims events that start before today's 04:00.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using SQLite;

namespace Brirolin.Shared.Data.Sql
{
    public class EventRepository : IEventRepository
    {
        private readonly ISqliteConnectionProvider _sqliteConnectionProvider;

        public EventRepository(ISqliteConnectionProvider sqliteConnectionProvider)
        {
            _sqliteConnectionProvider = sqliteConnectionProvider;
        }

        public Task<List<Event>> GetAll()
        {
            return _sqliteConnectionProvider.Get()
                .Table<Event>().ToListAsync();
        }

        public async Task<Event[]> GetEventsByChannelId(int svcId)
        {
            var events = await _sqliteConnectionProvider.Get().Table<Event>().Where(x => x.svcId == svcId).ToListAsync();
            return events.ToArray();
        }

        public async Task<Event[]> GetEventsByChannelId(int svcId, DateTime startDate, DateTime endDate)
        {
            var events = await _sqliteConnectionProvider.Get().Table<Event>().Where(x => x.svcId == svcId).ToListAsync();
            // All of the channel's events are loaded first, and the date range is then applied in
            // memory.
            return events.Where(x => x.Start.Between(startDate, endDate)).ToArray();
        }

        public async Task SaveEvents(Event[] events, bool shouldSetLastSync = true)
        {
            // Any exception, including a failed transaction, is caught below and ignored, so
            // callers get no signal that saving failed.
            try
            {
                // A null array writes no events and stamps no LastSync.
                if (events == null)
                {
                    return;
                }

                var con = _sqliteConnectionProvider.Get();

                await con.RunInTransactionAsync(c =>
                {
                    foreach (var item in events)
                    {
                        // A row that clashes on a unique key is replaced instead of raising an
                        // error, so re-saving a schedule overwrites stored rows.
                        c.InsertOrReplace(item);
                    }
                });

                if (shouldSetLastSync)
                {
                    // Only channels present in this batch are stamped; an empty batch stamps none.
                    var channelsSucceded = events.Select(x => x.svcId).Distinct();
                    var channels = (await con.Table<ChannelRow>().ToListAsync()).Where(x => channelsSucceded.Any(a => a == x.Id)).ToList();
                    foreach (var item in channels)
                    {
                        // Local time, matching the local DateTime.Now and DateTime.Today windows
                        // that read it back.
                        item.LastSync = DateTime.Now;
                    }

                    await con.UpdateAllAsync(channels);
                }
            }
            catch (Exception)
            {
            }
        }

        public async Task<List<int>> ChannelsNeedsRefresh()
        {
            var listChannelsId = new List<int>();
            var channels = await _sqliteConnectionProvider.Get().Table<ChannelRow>().ToListAsync();

            // Ascending Lcn order.
            listChannelsId.AddRange(channels.Where(x => !IsUpToDated(x)).OrderBy(x => x.Lcn).Select(x => x.Id));

            return listChannelsId;
        }

        public async Task DeleteOldEvents()
        {
            var con = _sqliteConnectionProvider.Get();
            // The cut-off is today at 04:00 whatever the current hour, so a run at 02:00 still
            // removes everything starting before 04:00 that morning.
            var startTime = DateTime.Today.AddHours(4);
            var smallestStartTime = startTime.ToUnixTimestampSeconds();
            // The interpolated value is the number from ToUnixTimestampSeconds, so startTime is
            // compared in Unix seconds.
            var sql = $"DELETE FROM Event where startTime < {smallestStartTime}";

            await con.ExecuteAsync(sql);
        }

        public Task<Event> GetEventById(string eventId)
        {
            // Matches localId; completes with null when nothing matches.
            return _sqliteConnectionProvider.Get().Table<Event>().Where(x => x.localId == eventId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The 04:00-to-04:00 window is the broadcast day that holds the current time, so between
        /// midnight and 04:00 it is the one that began yesterday. Bounds are handled by Between.
        /// </summary>
        private bool IsUpToDated(ChannelRow channelRow)
        {
            if (!channelRow.LastSync.HasValue)
            {
                return false;
            }

            var lastSync = channelRow.LastSync.Value;
            // At 02:30, minus four hours is 22:30 yesterday, and its date plus four hours gives
            // the window from yesterday 04:00 to today 04:00. At 10:00, the window runs from today
            // 04:00 to tomorrow 04:00.
            var minimumBroadcastTime = DateTime.Now.AddHours(-4).Date.AddHours(4);
            var maximumBroadcastTime = minimumBroadcastTime.AddDays(1);

            return lastSync.Between(minimumBroadcastTime, maximumBroadcastTime);
        }

        public Task Clear()
        {
            var connection = _sqliteConnectionProvider.Get();
            // Only events are deleted; channel LastSync stamps stay, so those channels still count
            // as up to date.
            return connection.DeleteAllAsync<Event>();
        }
    }
}
