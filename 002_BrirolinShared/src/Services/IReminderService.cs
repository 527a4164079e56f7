using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Reminder storage and scheduling for single events and whole series.
    /// </summary>
    public interface IReminderService
    {
        /// <summary>
        /// Adds the new reminder
        /// </summary>
        /// <returns>The new reminder.</returns>
        /// <param name="channelName">Channel name</param>
        /// <param name="evt">Evt.</param>
        /// <param name="themeId">Theme identifier</param>
        /// <param name="titleId">Title identifier</param>
		Task AddNewReminder(Event evt, string channelName, int themeId, int titleId, bool isWholeSeries = false);

        /// <summary>
        /// Gets the reminder events.
        /// </summary>
        /// <returns>The reminder events.</returns>
        Task<List<Tuple<string, Event>>> GetReminderEvents();

        /// <summary>
        /// Has the reminder set.
        /// </summary>
        /// <returns><c>true</c>, if reminder set was hased, <c>false</c> otherwise.</returns>
        /// <param name="evt">Evt.</param>
        Task<bool> HasReminderSet(Event evt);

        /// <summary>
        /// Cancels the reminder.
        /// </summary>
        /// <returns>The reminder.</returns>
        /// <param name="evt">Evt.</param>
        Task CancelReminder(Event evt);

        /// <summary>
        /// Check if series reminder is set
        /// </summary>
        /// <returns>{boolean} true if there is an active series reminder.</returns>
        /// <param name="name">{string} the series name(title).</param>
        /// <param name="channelId"> {int} the unique identifier of channel</param>
        Task<bool> HasSeriesReminderSet(string name, int channelId);

        /// <summary>
        /// Cancels the series reminder.
        /// </summary>
        /// <returns>Nothing.</returns>
        /// <param name="name">{string} the series name(title).</param>
        /// <param name="channelId"> {int} the unique identifier of channel</param>
        Task CancelSeriesReminder(string name, int channelId);

        /// <summary>
        /// Gets the minimum reminder wait.
        /// If the time to wait is less than this, don't set up a reminder and prompt the user to press play manually.
        /// </summary>
        /// <returns>The minimum reminder wait.</returns>
        TimeSpan MinimumReminderWait();

        /// <summary>
        /// Takes a reminder id, the same string as the first item of GetReminderEvents tuples.
        /// </summary>
        Task DeleteReminder(string item1);
        
        /// <summary>
        /// Looks up a stored reminder row by its id.
        /// </summary>
        Task<ReminderRow> GetReminderById(string reminderId);
    }
}
