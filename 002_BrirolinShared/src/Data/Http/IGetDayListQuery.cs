/*
 * Asynchronously fetches a list of events for one service id and a day offset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetDayListQuery
    {
        Task<List<Event>> Execute(int svcId, int dayOffset);
    }
}
