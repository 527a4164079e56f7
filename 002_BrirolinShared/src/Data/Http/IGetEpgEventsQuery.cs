/*
 * Fetches events in a UTC start-to-end window, for one service id or for several at once,
 * returning one Event array either way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetEpgEventsQuery
    {
        Task<Event[]> Execute(DateTime startUtc, DateTime endUtc, int svcId);
        Task<Event[]> ExecuteMultiple(DateTime startUtc, DateTime endUtc, IEnumerable<int> svcIds);
    }
}
