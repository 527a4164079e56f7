/*
 * Asynchronously searches events by query text, with a flag for autocomplete requests.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface ISearchEventsCommand
    {
        Task<List<Event>> Execute(string query, bool isAutocomplete);
    }
}
