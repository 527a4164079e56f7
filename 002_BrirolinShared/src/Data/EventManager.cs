/*
 * Supplies EPG events, either from the local event repository or from the remote events query, and
 * keeps the local copy filled. The cache covers one broadcast day, from 04:00 today to 04:00
 * tomorrow local time. Sync loads that window for a capped number of channels that need
 * refreshing. GetEventsByChannelId asks UseCache whether to read locally and whether to save what
 * it fetches, and it falls back to the remote query whenever the result is empty. The now and next
 * lookups read the whole repository and filter it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
    public class EventManager : IEventManager
    {
        private IChannelRepository _channelRepository;
        private readonly IGetEpgEventsQuery _getEpgEventsQuery;
        private readonly IEventRepository _eventRepository;
        private readonly IGetEventDetailQuery _getEventDetailQuery;

        const int FullSyncAmount = 25;
        const int SmallSyncAmount = 10;
        
        public EventManager(IChannelRepository channelRepository, IGetEpgEventsQuery getEpgEventsQuery, IEventRepository eventRepository, IGetEventDetailQuery getEventDetailQuery)
        {
            _channelRepository = channelRepository;
            _getEpgEventsQuery = getEpgEventsQuery;
            _eventRepository = eventRepository;
            _getEventDetailQuery = getEventDetailQuery;
        }

        public async Task<bool> Sync(bool isFullSync = true)
        {
            try
            {
                var channelsNeedRefresh = await _eventRepository.ChannelsNeedsRefresh();

                // Only a null channel list stops the sync; an empty list still runs the remote
                // query.
                if (channelsNeedRefresh == null) return false;

                // Old events are deleted only on a full sync; a small sync just adds events.
                if (isFullSync)
                    await _eventRepository.DeleteOldEvents();
                
                // DateTime.Today is local midnight, so the window is 04:00 today to 04:00 tomorrow
                // local time. At most 25 channels are loaded on a full sync and 10 on a small one,
                // taken in the order the repository returns them.
                var events = await _getEpgEventsQuery.ExecuteMultiple(DateTime.Today.AddHours(4), DateTime.Today.AddDays(1).AddHours(4), channelsNeedRefresh.Take(isFullSync ? FullSyncAmount : SmallSyncAmount));

                if (events == null) return false;

                await _eventRepository.SaveEvents(events, true);

                return true;
            }
            catch (Exception)
            {
                // Any exception turns into false, the same result as a null channel list or a null
                // event list.
                return false;
            }
        }

        public async Task<Event[]> GetEventsByChannelId(DateTime startDateUtc, DateTime endUtc, int svcId)
        {
            // The start time is converted to local time because UseCache compares it with window
            // bounds built from the local DateTime.Today.
            var taskUpToDate = await UseCache(startDateUtc.ToLocalTime(), svcId);

            Event[] events;

            if (taskUpToDate.Item1)
            {
                events = await _eventRepository.GetEventsByChannelId(svcId, startDateUtc, endUtc);
            }
            else
            {
                events = await _getEpgEventsQuery.Execute(startDateUtc, endUtc, svcId);
            }

            // A null or empty result always triggers a remote query, even when the first attempt
            // was already remote. The flags are then set so the new result gets saved.
            if (events == null || events.Count() == 0)
            {
                events = await _getEpgEventsQuery.Execute(startDateUtc, endUtc, svcId);
                taskUpToDate = new Tuple<bool, bool>(true, true);
            }

            // Events are saved only when UseCache, or the empty-result fallback, asked for it.
            if (taskUpToDate.Item2 && events != null)
            {
                await _eventRepository.SaveEvents(events, true);
            }

            return events;
        }

        public async Task<Event[]> GetNowEvents()
        {
            var events = await NowEvents();

            if (events.Any()) return events.ToArray();

            // If the refresh fails the method returns null rather than an empty array.
            if (!await Sync()) return null;

            events = await NowEvents();

            return events.ToArray();
        }

        public Task<Event> GetEventOverview(string localId)
        {
            return _eventRepository.GetEventById(localId);
        }

        public async Task<Event> GetEventDetail(int serviceId, int eventId)
        {   
            return await _getEventDetailQuery.Execute(serviceId, eventId);
        }

        private async Task<List<Event>> NowEvents()
        {
            // Loads every stored event and keeps those whose start and end enclose the current UTC
            // time, as judged by the Between extension.
            return (await _eventRepository.GetAll()).Where(x => DateTime.Now.ToUniversalTime().Between(x.Start, x.End)).ToList();
        }

        private bool IsTodayEvent(Event @event)
        {
            return @event.Start >= DateTime.Today.AddHours(4) && @event.Start <= DateTime.Today.AddDays(1).AddHours(4);
        }

        private async Task<Tuple<bool, bool>> UseCache(DateTime startDateUtc, int svcId)
        {
            // The first flag means read from the repository; the second means save the fetched
            // events. A start outside the day window gives (false, false): fetch remotely, don't
            // save. For example, at 10:00 a start of 02:00 today is before 04:00. Inside the
            // window, a channel that is not up to date gives (false, true), and an up-to-date
            // channel gives (true, false).
            if (startDateUtc < DateTime.Today.AddHours(4) || startDateUtc >= DateTime.Today.AddDays(1).AddHours(4))
                return new Tuple<bool, bool>(false, false);

            if (!await _channelRepository.IsUpToDateById(svcId))
                return new Tuple<bool, bool>(false, true);
            
            return new Tuple<bool, bool>(true, false);
        }

        public async Task<Event[]> GetNextEvents()
        {
            var nextEvents = new List<Event>();

            var events = await _eventRepository.GetAll();

            // An empty or null repository gives null rather than an empty array.
            if (events == null || events.Count == 0) return null;

            // For each svcId only the first future event met in GetAll's order is kept, so it is
            // the earliest one only if that order is by start time.
            foreach (var @event in events.Where(x => x.Start > DateTime.Now.ToUniversalTime()))
            {
                if (nextEvents.All(x => x.svcId != @event.svcId))
                {
                    nextEvents.Add(@event);
                }
            }

            return nextEvents.ToArray();
        }

    }
}
