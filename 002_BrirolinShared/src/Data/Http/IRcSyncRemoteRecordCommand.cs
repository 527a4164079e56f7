/*
 * Runs a remote-record sync asynchronously, with no inputs and no result value.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public interface IRcSyncRemoteRecordCommand
    {
        Task Execute();
    }
}
