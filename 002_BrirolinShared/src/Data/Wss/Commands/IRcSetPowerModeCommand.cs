/*
 * Switches power on or off asynchronously, with no base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Wss.Commands
{
    public interface IRcSetPowerModeCommand
    {
        Task ExecuteAsync(bool on);
    }
}
