/*
 * Stores Event models, read in full, by service id with an optional date window, or by string id.
 * SaveEvents writes an array and sets a last-sync mark unless told not to; Clear and
 * DeleteOldEvents remove data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Sql
{
    public interface IEventRepository
    {
        Task<List<Event>> GetAll();
        Task<Event[]> GetEventsByChannelId(int svcId);
        Task<Event[]> GetEventsByChannelId(int svcId, DateTime startDate, DateTime endDate);
        Task SaveEvents(Event[] events, bool shouldSetLastSync = true);
        Task<List<int>> ChannelsNeedsRefresh();
        Task DeleteOldEvents();
        Task<Event> GetEventById(string eventId);
        Task Clear();
    }
}
