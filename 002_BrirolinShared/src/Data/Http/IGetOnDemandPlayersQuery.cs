/*
 * Asynchronously fetches the list of on-demand Player entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetOnDemandPlayersQuery
    {
        Task<List<Player>> Execute();
    }
}
