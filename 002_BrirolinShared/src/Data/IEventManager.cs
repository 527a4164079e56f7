/*
 * Syncs events (a full sync by default, with a bool result) and reads them by channel and UTC
 * window, as now or next sets, by local id, or by service and event id.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
    public interface IEventManager
    {
        Task<bool> Sync(bool isFullSync = true);
        Task<Event[]> GetEventsByChannelId(DateTime startDateUtc, DateTime endUtc, int placeholderSvcId);
        Task<Event[]> GetNowEvents();
        Task<Event[]> GetNextEvents();
        Task<Event> GetEventOverview(string localId);
        Task<Event> GetEventDetail(int serviceId, int eventId);
    }
}
