/*
 * Asynchronously sets the default paired device by id, resolving to a bool.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public interface ISetDefaultPairedDeviceCommand
    {
        Task<bool> Execute(string deviceId);
    }
}
