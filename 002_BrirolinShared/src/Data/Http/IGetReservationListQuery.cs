/*
 * Asynchronously fetches a RemoteRecordResponse for one device id.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetReservationListQuery
    {
        Task<RemoteRecordResponse> Execute(string deviceId);
    }
}
