/*
 * Runs a channel sync asynchronously, with no inputs and no result.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data
{
    public interface IChannelSyncManager
    {
        Task Sync();
    }
}
