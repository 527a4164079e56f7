/*
 * Fetches one day of guide events per queued placeholder on a single background consumer and hands
 * each result to a callback. Enqueue feeds a blocking queue, and Start drains it on a pool task in
 * arrival order. StopAndClear cancels that consumer and installs a fresh queue and token. Nothing
 * reads the new queue until Start is called again.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Utilities;
using Brirolin.Droid.Controls;
using Brirolin.Shared.Models;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Data;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public class GetDayListQueue
    {
        private readonly IGetEpgEventsQuery _query;
        private readonly IDayOffsetConverter _offsetConverter;
        private readonly IEventRepository _eventRepository;
        private readonly IChannelRepository _channelRepository;
        private readonly IEventManager _eventManager;

        private BlockingCollection<PlaceholderModel> _collection;
        private CancellationTokenSource _tokenSource;

        public GetDayListQueue(
            IGetEpgEventsQuery query,
            IDayOffsetConverter offsetConverter,
            IEventRepository eventRepository,
            IChannelRepository channelRepository,
            IEventManager eventManager)
        {
            _query = query;
            _offsetConverter = offsetConverter;
            _eventRepository = eventRepository;
            _channelRepository = channelRepository;
            _eventManager = eventManager;
            InitNewQueue();
        }

        private void InitNewQueue()
        {
            var queue = new ConcurrentQueue<PlaceholderModel>();
            _collection = new BlockingCollection<PlaceholderModel>(queue);
            _tokenSource = new CancellationTokenSource();
        }

        public void Start(GetDayListCallback callback)
        {
            Task.Run(() =>
            {
                // The fields are copied into locals when the task begins, so a later StopAndClear
                // that swaps them does not redirect this loop. Instead, the loop ends through the
                // old token.
                var tokenSource = _tokenSource;
                var collection = _collection;

                try
                {
                    // This blocks while the queue is empty. Cancellation throws
                    // OperationCanceledException and a completed collection throws
                    // InvalidOperationException; both end the loop quietly.
                    foreach (var item in collection.GetConsumingEnumerable(tokenSource.Token))
                    {
                        Process(item, callback);
                    }
                }
                catch (InvalidOperationException) { }
                catch (OperationCanceledException) { }
            },
            _tokenSource.Token);
        }

        private void Process(PlaceholderModel placeholder, GetDayListCallback callback)
        {
            // A placeholder whose IsQueued flag was cleared after it was added is skipped without
            // a fetch.
            if (!placeholder.IsQueued)
                return;
            var displayStart = _offsetConverter.ConvertToLocalTime(placeholder.DayOffset);
            var utcStart = displayStart.ToUniversalTime();
            // The window is one full day from the converted start, for example 05:00 UTC to 05:00
            // UTC the next day.
            var task = _eventManager.GetEventsByChannelId(utcStart, utcStart.AddDays(1), placeholder.SvcId);
            try
            {
                // This blocks the consumer until the fetch finishes, so days load one at a time. A
                // failed fetch is dropped and the callback is not called.
                task.Wait();
            }
            catch (AggregateException)
            {
                return;
            }

            var events = task.Result;
            // The callback runs on the consumer's pool thread, not the UI thread.
            callback.Invoke(placeholder, events);
        }

        public void StopAndClear()
        {
            // Cancelling before replacing stops the running consumer, and any items left in the
            // old collection are abandoned with it.
            _tokenSource?.Cancel();
            InitNewQueue();
        }

        public void Enqueue(PlaceholderModel placeholder)
        {
            // Adds to whichever collection is current. Items added after StopAndClear wait until
            // Start runs again.
            _collection?.Add(placeholder);
        }
    }
}
