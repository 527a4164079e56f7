/*
 * Declares one asynchronous Sync operation that callers await and that returns no result.
 */
using System.Threading.Tasks;

namespace Brirolin.Droid.Data
{
    public interface ISyncManager
    {
        Task Sync();
    }
}
