/*
 * Asynchronously submits a pairing code and resolves to a bool.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Http
{
    public interface IAddPairedDeviceCommand
    {
        Task<bool> Execute(string pairingCode);
    }
}
