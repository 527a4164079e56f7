/*
 * Asynchronously fetches a device-info response for one device id.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetDeviceInfoQuery
    {
        Task<GetDeviceInfoResponse> Execute(string deviceId);
    }
}
