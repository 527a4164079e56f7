/*
 * Runs a showcase sync asynchronously, with no inputs and no result.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data
{
    public interface IShowcaseSyncManager
    {
        Task Sync();
    }
}
