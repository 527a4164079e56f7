/*
 * Stores single reminders by event and service id, with async and blocking (Get_Sync) reads, and
 * series reminders by event name and service or channel id. Single reminders are deleted by string
 * id, series by name and channel id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    public interface IReminderRepository
    {
        Task AddOrUpdate(ReminderRow reminder);
        Task<ReminderRow> Get(int evtId, int svcId);
        Task<ReminderSeriesRow> GetSeries(string evtName, int svcId);
        ReminderRow Get_Sync(int evtId, int svcId);
        Task<List<ReminderRow>> Get();
        Task Delete(string id);
        Task Clear();
        Task AddSeries(ReminderSeriesRow reminderSeriesRow);
        Task DeleteSeries(string name, int channelId);
    }
}
