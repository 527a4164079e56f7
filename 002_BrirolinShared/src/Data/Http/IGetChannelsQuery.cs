/*
 * Asynchronously fetches the channel list as a List of Channel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetChannelsQuery
    {
        Task<List<Channel>> Execute();
    }
}
