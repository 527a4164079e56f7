/*
 * Repository of programme guide events. It offers whole-lineup queries for now, next and now-next,
 * plus per-channel queries keyed by channel number, event id or a programmeDayList value. Every
 * method is asynchronous except GetEventOverview, which returns an Event directly.
 */
using Brirolin.Shared.Models;

using System.Collections.Generic;

using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface IEPGRepository
    {
        Task<List<Event>> GetNowAll();

        Task<List<Event>> GetNextAll();

        Task<Channels> GetNowNextAll();

        Task<List<Event>> GetLaterAll(int channelNumber, int programmeDayList);

        Task<Event> GetNowSingle(int channelNumber);

        Task<Event> GetNextSingle(int channelNumber);

        Task<Event> GetEventDetail(int channelNumber, int eventId);

        Task<List<Event>> GetEarlierSingle(int channelNumber, int programmeDayList);

        Task<List<Event>> GetDayList(int channelNumber, int programmeDayList);

        Event GetEventOverview(int channelNumber, int eventId);
    }
}
