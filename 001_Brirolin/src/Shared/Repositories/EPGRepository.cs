/*
 * Everything here starts from two guide calls, the all-channels now/next set and one channel's day
 * list, and the rest derive from them. GetNowAll, GetNextAll and the two single-channel methods
 * all refetch the now/next set and let NowNext pick per channel. GetLaterAll and GetEarlierSingle
 * filter the start-ordered day list against one reading of UtcNow. Each load also fills the shared
 * event map that GetEventOverview reads, so an event is only found there after some earlier call
 * has returned it.
 */
using Brirolin.Shared.Constants;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Brirolin.Shared.Repositories
{
    /// <summary>
    /// Guide listings from the EPG services. Every event loaded is remembered by channel and
    /// event id, which is where the blocking GetEventOverview looks. A failed load gives an empty
    /// result. Day offsets count broadcast days from today.
    /// </summary>
    public class EPGRepository : IEPGRepository
    {
        private readonly IEpgService _epgService;
        private readonly IEpgAboutService _aboutService;
        /// <summary>
        /// Keyed by (svcId, evtId) as built in Remember; the concurrent map lets overlapping async
        /// loads write while GetEventOverview reads.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<int, int>, Event> _seen = new ConcurrentDictionary<Tuple<int, int>, Event>();

        public EPGRepository(IEpgService epgService, IEpgAboutService aboutService, IMessenger messenger)
        {
            _epgService = epgService;
            _aboutService = aboutService;
            // Another environment has other ids, so nothing remembered still holds.
            messenger.Subscribe(this, MessengerEvents.EnvironmentChanged, () => _seen.Clear());
        }

        public async Task<Channels> GetNowNextAll()
        {
            try
            {
                var channels = await _epgService.GetNowNextAll().ConfigureAwait(false) ?? new Channels();
                foreach (var channel in channels.channel)
                {
                    // Remember skips a channel whose event list is null.
                    Remember(channel.@event);
                }
                return channels;
            }
            catch (Exception)
            {
                // Any exception, including a failed request, ends here, so every caller below sees
                // no channels instead of an error.
                return new Channels();
            }
        }

        public async Task<List<Event>> GetNowAll()
        {
            var channels = await GetNowNextAll().ConfigureAwait(false);
            // NowNext gives null for a channel with nothing on air, and those are dropped, so the
            // list can be shorter than the channel count.
            return channels.channel.Select(c => NowNext(c, 0)).Where(e => e != null).ToList();
        }

        public async Task<List<Event>> GetNextAll()
        {
            var channels = await GetNowNextAll().ConfigureAwait(false);
            // Index 1 picks the second unfinished event, so a channel with only one unfinished
            // listing is dropped here.
            return channels.channel.Select(c => NowNext(c, 1)).Where(e => e != null).ToList();
        }

        /// <summary>
        /// Today gives what has not finished yet; later days give the whole day.
        /// </summary>
        public async Task<List<Event>> GetLaterAll(int channelNumber, int programmeDayList)
        {
            var events = await GetDayList(channelNumber, programmeDayList).ConfigureAwait(false);
            // Any non-zero offset, past or future, returns the whole sorted day unfiltered.
            if (programmeDayList != 0)
                return events;
            var now = DateTime.UtcNow;
            // UtcNow is read once, so every event is judged against the same instant.
            return events.Where(e => !e.IsFinished(now)).ToList();
        }

        public async Task<Event> GetNowSingle(int channelNumber)
        {
            var channels = await GetNowNextAll().ConfigureAwait(false);
            // An unknown channel number gives a null channel, which NowNext turns into a null
            // result.
            return NowNext(channels.channel.FirstOrDefault(c => c.channelid == channelNumber), 0);
        }

        public async Task<Event> GetNextSingle(int channelNumber)
        {
            var channels = await GetNowNextAll().ConfigureAwait(false);
            return NowNext(channels.channel.FirstOrDefault(c => c.channelid == channelNumber), 1);
        }

        public async Task<Event> GetEventDetail(int channelNumber, int eventId)
        {
            try
            {
                var events = await _aboutService.LoadEventDetail(channelNumber, eventId).ConfigureAwait(false);
                // Only the first event of the reply is used; a null reply or empty list gives null
                // and nothing is remembered.
                var detail = events?.@event?.FirstOrDefault();
                if (detail != null)
                    Remember(new List<Event> { detail });
                return detail;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Today gives what has finished already; earlier days give the whole day; newest first.
        /// </summary>
        public async Task<List<Event>> GetEarlierSingle(int channelNumber, int programmeDayList)
        {
            var events = await GetDayList(channelNumber, programmeDayList).ConfigureAwait(false);
            var now = DateTime.UtcNow;
            // For day 0 only finished events pass; reversing GetDayList's ascending start order
            // gives the newest-first order.
            return events.Where(e => programmeDayList != 0 || e.IsFinished(now)).Reverse().ToList();
        }

        public async Task<List<Event>> GetDayList(int channelNumber, int programmeDayList)
        {
            try
            {
                var events = await _epgService.GetDayList(channelNumber, programmeDayList).ConfigureAwait(false);
                // Sorting here gives GetLaterAll and GetEarlierSingle their start-time order; a
                // null reply becomes an empty list.
                var list = (events?.@event ?? new List<Event>()).OrderBy(e => e.startTime).ToList();
                Remember(list);
                return list;
            }
            catch (Exception)
            {
                return new List<Event>();
            }
        }

        public Event GetEventOverview(int channelNumber, int eventId)
        {
            // Synchronous and network-free: null when no load has returned this event yet, or
            // after an environment change cleared the map.
            return _seen.TryGetValue(Tuple.Create(channelNumber, eventId), out var evt) ? evt : null;
        }

        /// <summary>
        /// The listing on air now (index 0) or the one after it (index 1).
        /// </summary>
        private static Event NowNext(Channel channel, int index)
        {
            if (channel?.@event == null)
                return null;
            var now = DateTime.UtcNow;
            // Example: listings at 9:00, 10:00 and 11:00 at 10:15 with the 9:00 one finished leave
            // 10:00 as index 0 and 11:00 as index 1.
            var upcoming = channel.@event.OrderBy(e => e.startTime).Where(e => !e.IsFinished(now)).ToList();
            // Fewer unfinished listings than index + 1 gives null.
            return index < upcoming.Count ? upcoming[index] : null;
        }

        private void Remember(List<Event> events)
        {
            if (events == null)
                return;
            foreach (var evt in events)
            {
                // The indexer overwrites, so a reload replaces a stored event with the newer copy.
                _seen[Tuple.Create(evt.svcId, evt.evtId)] = evt;
            }
        }
    }
}
