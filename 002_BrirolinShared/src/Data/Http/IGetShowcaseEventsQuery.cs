/*
 * Asynchronously fetches showcase data as one ShowcaseResponse.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetShowcaseEventsQuery
    {
        Task<ShowcaseResponse> Execute();
    }
}
