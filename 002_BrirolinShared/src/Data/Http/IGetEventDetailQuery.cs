/*
 * Asynchronously fetches one Event by service id and event id.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetEventDetailQuery
    {
        Task<Event> Execute(int svcId, int evtId);
    }
}
