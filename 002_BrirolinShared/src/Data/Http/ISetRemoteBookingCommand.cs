/*
 * Asynchronously books an Event on a device and service id, either singly or as a series.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface ISetRemoteBookingCommand
    {
        Task<SetRemoteBookingResult> Execute(Event programme, string deviceId, int svcId, bool recordSeries);
    }
}
