/*
 * Asynchronously fetches a single Channels object; Execute takes no arguments.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetNowNextQuery
    {
        Task<Channels> Execute();
    }
}
