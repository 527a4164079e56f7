/*
 * Switches power on or off asynchronously, without a base URI.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Interfaces
{
    public interface IRcSetPowerModeCommand
    {
        Task ExecuteAsync(bool on);
    }
}
