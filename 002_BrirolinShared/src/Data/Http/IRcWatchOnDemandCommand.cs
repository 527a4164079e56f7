/*
 * Asynchronously sends a Tstv value; the returned task carries no result.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IRcWatchOnDemandCommand
    {
        Task Execute(Tstv info);
    }
}
