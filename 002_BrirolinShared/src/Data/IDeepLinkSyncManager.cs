/*
 * Runs a deep-link sync asynchronously, with no inputs and no result.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data
{
    public interface IDeepLinkSyncManager
    {
        Task Sync();
    }
}
