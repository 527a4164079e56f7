/*
 * Asynchronously fetches the paired devices as one response object.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetPairedDevicesQuery
    {
        Task<GetPairedDevicesResponse> Execute();
    }
}
