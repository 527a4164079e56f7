/*
 * Search repository with two query-string lookups, FindEvents and LoadDetailedEvents, each
 * asynchronously returning a list of events.
 */
using Brirolin.Shared.Models;

using System.Collections.Generic;

using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface ISearchRepository
    {
        Task<List<Event>> FindEvents(string query);

        Task<List<Event>> LoadDetailedEvents(string query);
    }
}
