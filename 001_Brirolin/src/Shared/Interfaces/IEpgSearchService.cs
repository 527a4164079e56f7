/*
 * Offers two asynchronous text queries, autocomplete and full search, each returning Events.
 */
using System.Threading.Tasks;

using Brirolin.Shared.Models;

namespace Brirolin.Shared.Interfaces
{
    public interface IEpgSearchService
    {
        Task<Events> AutoCompleteSearch(string query);

        Task<Events> Search(string query);
    }
}
