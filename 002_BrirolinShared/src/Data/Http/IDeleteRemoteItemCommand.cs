/*
 * Asynchronously deletes a remote item by index on a device, returning DeleteRemoteItemResult.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public interface IDeleteRemoteItemCommand
    {
        Task<DeleteRemoteItemResult> Execute(string index, string deviceId);
    }
}
