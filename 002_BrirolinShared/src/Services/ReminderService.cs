/*
 * Adds, finds and cancels programme reminders, using the same id for the stored reminder row and
 * its platform job. Adding stores the event as JSON and schedules the job with a delay in whole
 * minutes. Cancelling removes the row and then the job. Cancelling a series also clears each
 * stored reminder whose event has that name and channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Newtonsoft.Json;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Stores reminders and schedules one platform job per reminder, due a few minutes before the
    /// programme starts; the job notifies and then deletes the reminder.
    /// </summary>
    public class ReminderService : IReminderService
    {
        /// <summary>
        /// How long before the start the job runs; the job only notifies within 10 minutes of it.
        /// </summary>
        private static readonly TimeSpan Lead = TimeSpan.FromMinutes(5);

        private readonly IReminderRepository _repository;
        private readonly IWorkerPlatform _workerPlatform;
        private readonly ITimeProvider _time;

        public ReminderService(IReminderRepository repository, IWorkerPlatform workerPlatform, ITimeProvider time)
        {
            _repository = repository;
            _workerPlatform = workerPlatform;
            _time = time;
        }

        public async Task AddNewReminder(Event evt, string channelName, int themeId, int titleId, bool isWholeSeries = false)
        {
            if (isWholeSeries)
            {
                // The series row is added before the episode's own reminder, and AddSeries leaves
                // any existing row for the same name and channel as it is.
                await _repository.AddSeries(new ReminderSeriesRow { Name = evt.name, ChannelId = evt.svcId, ChannelName = channelName }).ConfigureAwait(false);
            }

            var row = new ReminderRow
            {
                Id = IdOf(evt),
                EvtId = evt.evtId,
                SvcId = evt.svcId,
                ChannelName = channelName,
                ThemeId = themeId,
                TitleId = titleId,
                Event = JsonConvert.SerializeObject(evt)
            };
            // An event added twice yields the same Id, so its stored row is replaced rather than
            // doubled.
            await _repository.AddOrUpdate(row).ConfigureAwait(false);

            // Example: with a start at 20:00 UTC, the time now 19:30 UTC and a Lead of five
            // minutes, the delay is 25 minutes. The cast cuts TotalMinutes to whole minutes. A
            // programme starting within Lead, or already started, gets zero, so its job is
            // scheduled at once.
            var delay = evt.Start.ToUniversalTime() - _time.UtcNow - Lead;
            _workerPlatform.SetupReminderWorker(row.Id, Math.Max(0, (int)delay.TotalMinutes), themeId, titleId);
        }

        public async Task<List<Tuple<string, Event>>> GetReminderEvents()
        {
            var rows = await _repository.Get().ConfigureAwait(false);
            // Each row's stored JSON is turned back into an Event and paired with the row Id,
            // which is also the id of its job.
            return rows.Select(r => Tuple.Create(r.Id, JsonConvert.DeserializeObject<Event>(r.Event))).ToList();
        }

        public async Task<bool> HasReminderSet(Event evt)
        {
            return await _repository.Get(evt.evtId, evt.svcId).ConfigureAwait(false) != null;
        }

        public async Task CancelReminder(Event evt)
        {
            var row = await _repository.Get(evt.evtId, evt.svcId).ConfigureAwait(false);
            if (row != null)
            {
                // The row is found by event and service id, and its stored Id names both the row
                // and its job.
                await DeleteReminder(row.Id).ConfigureAwait(false);
            }
        }

        public async Task<bool> HasSeriesReminderSet(string name, int channelId)
        {
            return await _repository.GetSeries(name, channelId).ConfigureAwait(false) != null;
        }

        /// <summary>
        /// Drops the series and every stored episode reminder of it.
        /// </summary>
        public async Task CancelSeriesReminder(string name, int channelId)
        {
            await _repository.DeleteSeries(name, channelId).ConfigureAwait(false);
            foreach (var reminder in await GetReminderEvents().ConfigureAwait(false))
            {
                if (reminder.Item2.svcId == channelId && reminder.Item2.name == name)
                {
                    // Episodes are matched on the event JSON each row stores, because reminder
                    // rows have no series name column.
                    await DeleteReminder(reminder.Item1).ConfigureAwait(false);
                }
            }
        }

        public TimeSpan MinimumReminderWait()
        {
            return Lead;
        }

        public async Task DeleteReminder(string item1)
        {
            await _repository.Delete(item1).ConfigureAwait(false);
            // The job is cancelled by the same id it was scheduled under in AddNewReminder.
            _workerPlatform.DeleteReminderWorker(item1);
        }

        public async Task<ReminderRow> GetReminderById(string reminderId)
        {
            var rows = await _repository.Get().ConfigureAwait(false);
            return rows.FirstOrDefault(r => r.Id == reminderId);
        }

        private static string IdOf(Event evt)
        {
            // Without a localId, the id joins evtId, svcId and startTime as text, so the same
            // showing always yields the same id.
            return string.IsNullOrEmpty(evt.localId) ? $"{evt.evtId}{evt.svcId}{evt.startTime}" : evt.localId;
        }
    }
}
