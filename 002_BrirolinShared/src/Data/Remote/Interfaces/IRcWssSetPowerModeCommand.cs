/*
 * Asynchronously switches power on or off at a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcWssSetPowerModeCommand
    {
        Task ExecuteAsync(string baseUri, bool on);
    }
}
