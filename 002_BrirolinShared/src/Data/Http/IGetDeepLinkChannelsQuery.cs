/*
 * Asynchronously fetches the deep-link channel items as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetDeepLinkChannelsQuery
    {
        Task<List<DeepLinkChannelItem>> Execute();
    }
}
